// Replacement for the audio toolkit's PoolableObject: marks a prefab as pooled by ObjectPoolController and holds its pool settings.
using UnityEngine;

public class PoolableObject : MonoBehaviour
{
	public int maxPoolSize = 10;   // most inactive instances kept for reuse
	public int preloadCount = 0;   // instances Preload makes ahead

	internal GameObject prefab;    // set on pooled instances only (not copied by Instantiate)
	internal bool inPool;
}
