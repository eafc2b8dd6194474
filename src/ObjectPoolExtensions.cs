/*
 * Lets a caller write prefab.Spawn(...) or obj.Recycle(), handing each call to ObjectPool.
 */
using UnityEngine;

public static class ObjectPoolExtensions
{
	public static void CreatePool(this GameObject prefab)
	{
		ObjectPool.CreatePool(prefab, 0);
	}

	public static void CreatePool(this GameObject prefab, int initialPoolSize)
	{
		ObjectPool.CreatePool(prefab, initialPoolSize);
	}

	/// <summary>
	/// The copy keeps the prefab's own rotation.
	/// </summary>
	public static GameObject Spawn(this GameObject prefab, Vector3 position)
	{
		return ObjectPool.Spawn(prefab, null, position, prefab.transform.rotation);
	}

	public static GameObject Spawn(this GameObject prefab, Vector3 position, Quaternion rotation)
	{
		return ObjectPool.Spawn(prefab, null, position, rotation);
	}

	/// <summary>
	/// The copy sits at the parent's origin with no local rotation; the same component type is
	/// returned from it.
	/// </summary>
	public static T Spawn<T>(this T prefab, Transform parent) where T : Component
	{
		return ObjectPool.Spawn(prefab.gameObject, parent, Vector3.zero, Quaternion.identity).GetComponent<T>();
	}

	public static void Recycle(this GameObject obj)
	{
		ObjectPool.Recycle(obj);
	}
}
