using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Reuses despawned copies of a prefab instead of instantiating new ones.
/// </summary>
public static class PoolManager {

	private static Dictionary<GameObject, List<GameObject>> pools = new Dictionary<GameObject, List<GameObject>>();
	private static Dictionary<GameObject, GameObject> prefabOfCopy = new Dictionary<GameObject, GameObject>();

	public static GameObject Spawn(GameObject prefab) {
		List<GameObject> pool;
		if (pools.TryGetValue(prefab, out pool)) {
			while (pool.Count > 0) {
				GameObject obj = pool[pool.Count - 1];
				pool.RemoveAt(pool.Count - 1);
				// Copies destroyed while pooled (e.g. with a parent) are skipped.
				if (obj != null) {
					obj.SetActive(true);
					return obj;
				}
			}
		}
		GameObject copy = (GameObject)Object.Instantiate(prefab);
		prefabOfCopy[copy] = prefab;
		return copy;
	}

	public static void Despawn(GameObject obj) {
		obj.SetActive(false);
		GameObject prefab;
		if (prefabOfCopy.TryGetValue(obj, out prefab)) {
			if (!pools.ContainsKey(prefab)) {
				pools[prefab] = new List<GameObject>();
			}
			pools[prefab].Add(obj);
		}
	}
}
