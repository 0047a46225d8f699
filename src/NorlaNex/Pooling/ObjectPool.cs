using System.Collections.Generic;
using UnityEngine;

namespace NorlaNex.Pooling
{
	/// <summary>
	/// A pool per prefab: Spawn re-uses a recycled instance of that prefab (or instantiates one),
	/// Recycle deactivates an instance for the next Spawn. Objects that no pool spawned are destroyed.
	/// </summary>
	public static class ObjectPool
	{
		private static readonly Dictionary<GameObject, List<GameObject>> pooled = new Dictionary<GameObject, List<GameObject>>();
		private static readonly Dictionary<GameObject, GameObject> prefabOf = new Dictionary<GameObject, GameObject>();

		public static void CreatePool<T>(this T prefab, int count) where T : Component
		{
			CreatePool(prefab.gameObject, count);
		}

		public static void CreatePool(this GameObject prefab, int count)
		{
			List<GameObject> list = GetPool(prefab);
			for (int i = list.Count; i < count; i++)
			{
				GameObject obj = Object.Instantiate(prefab);
				prefabOf[obj] = prefab;
				obj.SetActive(false);
				list.Add(obj);
			}
		}

		public static T Spawn<T>(this T prefab, Vector3 position, Transform parent) where T : Component
		{
			return Spawn(prefab.gameObject, position, parent).GetComponent<T>();
		}

		public static GameObject Spawn(this GameObject prefab)
		{
			return Spawn(prefab, Vector3.zero, null);
		}

		/// <summary>
		/// With a parent, position is local to it; without one it is a world position.
		/// </summary>
		public static GameObject Spawn(this GameObject prefab, Vector3 position, Transform parent)
		{
			List<GameObject> list = GetPool(prefab);
			GameObject obj = null;
			while (obj == null && list.Count > 0)
			{
				obj = list[list.Count - 1];
				list.RemoveAt(list.Count - 1);
				if (obj == null)
				{
					// 씬과 함께 파괴된 것은 버린다
					prefabOf.Remove(obj);
				}
			}

			if (obj == null)
			{
				obj = Object.Instantiate(prefab);
				prefabOf[obj] = prefab;
			}

			Transform t = obj.transform;
			t.SetParent(parent, false);
			if (parent != null)
			{
				t.localPosition = position;
			}
			else
			{
				t.position = position;
			}
			obj.SetActive(true);
			return obj;
		}

		/// <summary>
		/// Recycling an instance that is already back in its pool does nothing.
		/// </summary>
		public static void Recycle(this GameObject obj)
		{
			GameObject prefab;
			if (prefabOf.TryGetValue(obj, out prefab) == false)
			{
				Object.Destroy(obj);
				return;
			}

			List<GameObject> list = GetPool(prefab);
			if (list.Contains(obj))
			{
				return;
			}
			obj.SetActive(false);
			list.Add(obj);
		}

		private static List<GameObject> GetPool(GameObject prefab)
		{
			List<GameObject> list;
			if (pooled.TryGetValue(prefab, out list) == false)
			{
				list = new List<GameObject>();
				pooled.Add(prefab, list);
			}
			return list;
		}
	}
}
