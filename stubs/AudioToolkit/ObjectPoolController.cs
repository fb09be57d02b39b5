// Replacement for the audio toolkit's ObjectPoolController: real pooling of prefabs that carry a PoolableObject; other objects are simply made and destroyed.
using System.Collections.Generic;
using UnityEngine;

public static class ObjectPoolController
{
	// prefab -> inactive instances kept for reuse
	static readonly Dictionary<GameObject, List<GameObject>> pools = new Dictionary<GameObject, List<GameObject>>(ReferenceEqualityComparer.Instance);

	static ObjectPoolController() { Host.Resetting += () => pools.Clear(); }

	static List<GameObject> Pool(GameObject prefab)
	{
		List<GameObject> pool;
		if (!pools.TryGetValue(prefab, out pool)) pools[prefab] = pool = new List<GameObject>();
		// drop entries destroyed (e.g. by a scene reload) or made active again by other means
		for (int i = pool.Count - 1; i >= 0; i--)
		{
			if (pool[i] == null) pool.RemoveAt(i);
			else if (pool[i].activeSelf) { pool[i].GetComponent<PoolableObject>().inPool = false; pool.RemoveAt(i); }
		}
		return pool;
	}

	public static GameObject Instantiate(GameObject prefab, Vector3 position, Quaternion rotation)
	{
		if (prefab.GetComponent<PoolableObject>() == null)
			return (GameObject)Object.Instantiate(prefab, position, rotation);
		List<GameObject> pool = Pool(prefab);
		if (pool.Count > 0)
		{
			GameObject reused = pool[pool.Count - 1];
			pool.RemoveAt(pool.Count - 1);
			reused.GetComponent<PoolableObject>().inPool = false;
			reused.transform.position = position;
			reused.transform.rotation = rotation;
			reused.SetActive(true); // OnEnable runs; Awake ran when it was first active
			return reused;
		}
		return Make(prefab, position, rotation, true);
	}

	static GameObject Make(GameObject prefab, Vector3 position, Quaternion rotation, bool active)
	{
		bool prefabActive = prefab.activeSelf;
		if (!active) prefab.SetActive(false); // an inactive copy gets no messages until it is first used
		GameObject made = (GameObject)Object.Instantiate(prefab, position, rotation);
		if (!active) prefab.SetActive(prefabActive);
		PoolableObject p = made.GetComponent<PoolableObject>();
		p.prefab = prefab;
		p.inPool = !active;
		return made;
	}

	public static void Destroy(GameObject obj)
	{
		if (obj == null) return;
		PoolableObject p = obj.GetComponent<PoolableObject>();
		if (p == null || p.prefab == null) { Object.Destroy(obj); return; }
		if (p.inPool) return; // already back in its pool
		PoolableObject settings = p.prefab.GetComponent<PoolableObject>();
		List<GameObject> pool = Pool(p.prefab);
		if (settings == null || pool.Count >= settings.maxPoolSize) { Object.Destroy(obj); return; }
		p.inPool = true;
		obj.SetActive(false);
		pool.Add(obj);
	}

	// Fills the prefab's pool with inactive instances up to its PoolableObject.preloadCount.
	public static void Preload(GameObject prefab)
	{
		PoolableObject settings = prefab.GetComponent<PoolableObject>();
		if (settings == null) return;
		List<GameObject> pool = Pool(prefab);
		while (pool.Count < settings.preloadCount && pool.Count < settings.maxPoolSize)
			pool.Add(Make(prefab, prefab.transform.position, prefab.transform.rotation, false));
	}
}
