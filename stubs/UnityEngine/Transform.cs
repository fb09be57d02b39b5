// Stand-in for Unity's Transform and RectTransform (UnityEngine): hierarchy; position is the parent's position plus localPosition.
using System.Collections.Generic;

namespace UnityEngine
{
	public class Transform : Component
	{
		[SerializeField] Vector3 m_LocalPosition;
		[SerializeField] Quaternion m_LocalRotation = Quaternion.identity;
		[SerializeField] Vector3 m_LocalScale = Vector3.one;
		Transform par;
		internal readonly List<Transform> kids = new List<Transform>();

		public Vector3 localPosition { get { return m_LocalPosition; } set { m_LocalPosition = value; } }
		public Vector3 position
		{
			// Unlike Unity, the parent's rotation and scale don't turn or stretch localPosition
			// here; the offset is simply added.
			get { return par == null ? m_LocalPosition : par.position + m_LocalPosition; }
			set { m_LocalPosition = par == null ? value : value - par.position; }
		}
		public Quaternion localRotation { get { return m_LocalRotation; } set { m_LocalRotation = value; } }
		public Quaternion rotation
		{
			get { return par == null ? m_LocalRotation : par.rotation * m_LocalRotation; }
			set { m_LocalRotation = par == null ? value : Quaternion.Inverse(par.rotation) * value; }
		}
		public Vector3 localScale { get { return m_LocalScale; } set { m_LocalScale = value; } }
		public Vector3 lossyScale { get { return par == null ? m_LocalScale : Vector3.Scale(par.lossyScale, m_LocalScale); } }

		public Transform parent { get { return par; } set { SetParent(value, true); } }
		public Transform root { get { return par == null ? this : par.root; } }
		public int childCount { get { return kids.Count; } }
		public Transform GetChild(int index) { return kids[index]; }

		public void SetParent(Transform p) { SetParent(p, true); }
		public void SetParent(Transform p, bool worldPositionStays)
		{
			if (ReferenceEquals(p, par)) return;
			Vector3 pos = position;
			Quaternion rot = rotation;
			if (par != null) par.kids.Remove(this);
			else Engine.roots.Remove(go);
			par = null;
			if (p != null) Attach(p);
			else if (!go.prefab && !go.destroyed) Engine.roots.Add(go);
			if (worldPositionStays) { position = pos; rotation = rot; }
			Engine.Sync(go);
		}
		internal void Attach(Transform p) { par = p; p.kids.Add(this); }
		internal void Detach() { if (par != null) par.kids.Remove(this); else Engine.roots.Remove(go); }

		// A direct child by name ("a/b" walks down), inactive children included.
		public Transform Find(string name)
		{
			Transform t = this;
			foreach (string part in name.Split('/'))
			{
				t = t.kids.Find(k => k.go.name == part);
				if (t == null) return null;
			}
			return t;
		}
		public Transform FindChild(string name) { return Find(name); }
	}

	public sealed class RectTransform : Transform
	{
		[SerializeField] Vector2 m_SizeDelta;
		public Vector2 anchoredPosition
		{
			get { return new Vector2(localPosition.x, localPosition.y); }
			set { localPosition = new Vector3(value.x, value.y, localPosition.z); }
		}
		public Vector2 sizeDelta { get { return m_SizeDelta; } set { m_SizeDelta = value; } }
		/// <summary>
		/// Always centred on the pivot, with sizeDelta as the size, as if the anchors met and the
		/// pivot were (0.5, 0.5). Unity derives rect from the anchors and pivot.
		/// </summary>
		public Rect rect { get { return new Rect(-m_SizeDelta.x / 2, -m_SizeDelta.y / 2, m_SizeDelta.x, m_SizeDelta.y); } }
	}
}
