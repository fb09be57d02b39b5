// Stand-in for Unity's rendering, animation, particle and physics parts (UnityEngine): state only, plus plain box physics.
using System;

namespace UnityEngine
{
	public class Material : Object
	{
		public Color color = Color.white;
		public Texture mainTexture;
		public Vector2 mainTextureOffset;
		public Material() { }
		public Material(Material source)
		{
			name = source.name; color = source.color; mainTexture = source.mainTexture; mainTextureOffset = source.mainTextureOffset;
		}
	}

	public class Texture : Object
	{
		public int width { get; protected set; }
		public int height { get; protected set; }
	}

	public class Texture2D : Texture
	{
		public Texture2D(int width, int height) { this.width = width; this.height = height; }
		public Texture2D(int width, int height, TextureFormat format, bool mipmap) : this(width, height) { }
		// No pixels: the image stays blank at its size.
		public void ReadPixels(Rect source, int destX, int destY, bool recalculateMipMaps = true) { }
		// Takes the size from PNG data; anything else fails.
		public bool LoadImage(byte[] data)
		{
			if (data == null || data.Length < 24 || data[1] != 'P' || data[2] != 'N' || data[3] != 'G') return false;
			width = data[16] << 24 | data[17] << 16 | data[18] << 8 | data[19];
			height = data[20] << 24 | data[21] << 16 | data[22] << 8 | data[23];
			return true;
		}
	}

	public class RenderTexture : Texture
	{
		public static RenderTexture active;
		public RenderTexture(int width, int height, int depth) { this.width = width; this.height = height; }
	}

	public class Mesh : Object { }
	public class Font : Object { }
	public class Sprite : Object { }

	public class TextAsset : Object
	{
		public TextAsset(string text) { this.text = text; }
		public string text { get; private set; }
	}

	// material makes this renderer its own copy on first use (as Unity does); sharedMaterial does not.
	public class Renderer : Component
	{
		public bool enabled = true;
		[SerializeField] Material m_Material;
		bool instanced;
		public Material sharedMaterial { get { return m_Material; } set { m_Material = value; instanced = false; } }
		public Material material
		{
			get
			{
				if (!instanced && m_Material != null)
				{
					m_Material = new Material(m_Material) { name = m_Material.name + " (Instance)" };
					instanced = true;
				}
				return m_Material;
			}
			set { m_Material = value; instanced = false; }
		}
	}

	public class MeshFilter : Component
	{
		public Mesh mesh;
		public Mesh sharedMesh { get { return mesh; } set { mesh = value; } }
	}

	public class Camera : Behaviour
	{
		public Color backgroundColor;
		public RenderTexture targetTexture;
		/// <summary>
		/// Draws nothing, so a targetTexture stays blank; Unity renders the camera's view into it.
		/// </summary>
		public void Render() { }
	}

	public class AudioListener : Behaviour { }

	public struct AnimatorStateInfo
	{
		readonly string state;
		internal AnimatorStateInfo(string state) { this.state = state; }
		public bool IsName(string name) { return state == name; }
	}

	// Records the state played (then calls onPlay) and keeps parameters (then calls onSetBool for a bool); no clips.
	public class Animator : Behaviour
	{
		public Action<string> onPlay;
		public Action<string, bool> onSetBool;
		public string stateName { get; private set; }
		readonly System.Collections.Generic.Dictionary<string, object> parameters = new System.Collections.Generic.Dictionary<string, object>();

		public void Play(string stateName) { Play(stateName, -1, float.NegativeInfinity); }
		public void Play(string stateName, int layer) { Play(stateName, layer, float.NegativeInfinity); }
		public void Play(string stateName, int layer, float normalizedTime)
		{
			// The state changes at once, so GetCurrentAnimatorStateInfo reports it in the same
			// frame, whereas Unity applies Play on the animator's next update. The layer and
			// normalizedTime arguments are ignored.
			this.stateName = stateName;
			if (onPlay != null) onPlay(stateName);
		}
		public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layerIndex) { return new AnimatorStateInfo(stateName); }
		public void SetFloat(string name, float value) { parameters[name] = value; }
		public void SetBool(string name, bool value) { parameters[name] = value; if (onSetBool != null) onSetBool(name, value); }
		/// <summary>
		/// A trigger stays set until it is overwritten; Unity resets it when a transition uses it.
		/// </summary>
		public void SetTrigger(string name) { parameters[name] = true; }
		public float GetFloat(string name) { object v; return parameters.TryGetValue(name, out v) && v is float f ? f : 0; }
		public bool GetBool(string name) { object v; return parameters.TryGetValue(name, out v) && v is bool b && b; }
	}

	public class Animation : Behaviour
	{
		public bool isPlaying { get; private set; }
		/// <summary>
		/// isPlaying stays true once Play is called, since no clip runs; in Unity it goes false
		/// when the animation ends.
		/// </summary>
		public bool Play() { isPlaying = true; return true; }
		public void Rewind() { }
	}

	public class ParticleSystem : Component
	{
		public float duration = 5;
		public bool isPlaying { get; private set; }
		public int particleCount { get; private set; }
		public void Play() { isPlaying = true; }
		public void Stop() { isPlaying = false; }
		/// <summary>
		/// particleCount only grows, and Stop leaves it as it is; in Unity particles die at the end
		/// of their lifetime.
		/// </summary>
		public void Emit(int count) { particleCount += count; }
	}

	public class Collider : Component
	{
		public bool enabled = true;
	}

	// World box: transform.position + center, size * lossyScale (no rotation).
	public class BoxCollider : Collider
	{
		public Vector3 center;
		public Vector3 size = Vector3.one;
		internal void Box(out Vector3 min, out Vector3 max)
		{
			Vector3 s = Vector3.Scale(size, transform.lossyScale);
			Vector3 half = new Vector3(Math.Abs(s.x), Math.Abs(s.y), Math.Abs(s.z)) / 2;
			Vector3 c = transform.position + center;
			min = c - half;
			max = c + half;
		}
	}

	public class Rigidbody : Component
	{
		public bool isKinematic;
	}

	public class Collision
	{
		public Collision(Collider other) { collider = other; }
		public Collider collider { get; private set; }
		public GameObject gameObject { get { return collider.gameObject; } }
		public Transform transform { get { return collider.transform; } }
	}

	public struct RaycastHit
	{
		public Vector3 point;
		public float distance;
		public Collider collider;
		public Transform transform { get { return collider ? collider.transform : null; } }
	}

	public static class Physics
	{
		public const int DefaultRaycastLayers = ~4;

		// Nearest enabled box of an active object on a layer in the mask; boxes containing the origin are not hit.
		public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hitInfo, float maxDistance = Mathf.Infinity, int layerMask = DefaultRaycastLayers)
		{
			hitInfo = default(RaycastHit);
			Vector3 d = direction.normalized;
			float best = maxDistance;
			bool found = false;
			foreach (BoxCollider box in Engine.Colliders())
			{
				if ((layerMask & (1 << box.gameObject.layer)) == 0) continue;
				Vector3 min, max;
				box.Box(out min, out max);
				float t0 = float.NegativeInfinity, t1 = float.PositiveInfinity;
				bool miss = false;
				for (int k = 0; k < 3 && !miss; k++)
				{
					if (Math.Abs(d[k]) < 1e-9f) { miss = origin[k] < min[k] || origin[k] > max[k]; continue; }
					float a = (min[k] - origin[k]) / d[k], b = (max[k] - origin[k]) / d[k];
					t0 = Math.Max(t0, Math.Min(a, b));
					t1 = Math.Min(t1, Math.Max(a, b));
				}
				if (miss || t0 > t1 || t0 < 0 || t0 > best) continue;
				best = t0;
				found = true;
				hitInfo = new RaycastHit { point = origin + d * t0, distance = t0, collider = box };
			}
			return found;
		}
	}
}
