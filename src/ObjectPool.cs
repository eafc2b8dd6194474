using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Keeps inactive copies of prefabs for reuse. A prefab needs no pool before its first Spawn; a
/// Recycle of an object the pool did not spawn destroys it.
/// </summary>
public static class ObjectPool
{
	static Dictionary<GameObject, List<GameObject>> pooledObjects = new Dictionary<GameObject, List<GameObject>>();
	static Dictionary<GameObject, GameObject> spawnedObjects = new Dictionary<GameObject, GameObject>();

	public static void CreatePool(GameObject prefab, int initialPoolSize)
	{
		List<GameObject> list = GetList(prefab);
		while (list.Count < initialPoolSize)
		{
			list.Add(NewCopy(prefab));
		}
	}

	/// <summary>
	/// The copy is placed before it is activated, so its OnEnable already sees the position but
	/// not what the caller sets afterwards.
	/// </summary>
	public static GameObject Spawn(GameObject prefab, Transform parent, Vector3 position, Quaternion rotation)
	{
		List<GameObject> list = GetList(prefab);
		GameObject obj = null;
		// Copies destroyed with their scene or by a second Recycle are skipped.
		while (obj == null && list.Count > 0)
		{
			obj = list[list.Count - 1];
			list.RemoveAt(list.Count - 1);
		}
		if (obj == null)
		{
			obj = NewCopy(prefab);
		}

		Transform t = obj.transform;
		t.SetParent(parent);
		if (parent != null)
		{
			t.localPosition = position;
			t.localRotation = rotation;
		}
		else
		{
			t.position = position;
			t.rotation = rotation;
		}
		spawnedObjects[obj] = prefab;
		obj.SetActive(true);
		return obj;
	}

	public static void Recycle(GameObject obj)
	{
		GameObject prefab;
		if (spawnedObjects.TryGetValue(obj, out prefab))
		{
			spawnedObjects.Remove(obj);
			obj.SetActive(false);
			GetList(prefab).Add(obj);
		}
		else
		{
			Object.Destroy(obj);
		}
	}

	/// <summary>
	/// Destroys the waiting copies only; spawned objects stay in play.
	/// </summary>
	public static void DestroyAllPooled()
	{
		foreach (List<GameObject> list in pooledObjects.Values)
		{
			foreach (GameObject obj in list)
			{
				Object.Destroy(obj);
			}
			list.Clear();
		}
	}

	static List<GameObject> GetList(GameObject prefab)
	{
		List<GameObject> list;
		if (!pooledObjects.TryGetValue(prefab, out list))
		{
			list = new List<GameObject>();
			pooledObjects[prefab] = list;
		}
		return list;
	}

	// The prefab is switched off while it is copied, so the copy wakes only when it is spawned.
	static GameObject NewCopy(GameObject prefab)
	{
		bool active = prefab.activeSelf;
		prefab.SetActive(false);
		GameObject obj = Object.Instantiate(prefab);
		prefab.SetActive(active);
		return obj;
	}
}
