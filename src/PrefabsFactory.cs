/*
 * Pools copies of scene objects per source object, so repeated creation and removal reuse inactive
 * copies instead of making and destroying them. Each source object gets a Prefab record holding a
 * holder object under the factory, a free list of inactive copies and a used list of handed-out
 * ones. sampleToPrefabMap finds the record from the source, and instanceToPrefabMap finds it from
 * any copy. The static Instantiate overloads find or build the record and take a copy from it,
 * while the static Destroy returns a copy to its record's free list. Awake must run before any
 * static call, since every static member goes through Instance and its maps.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class PrefabsFactory : MonoBehaviour
{
	/// <summary>
	/// Batch size used when a caller gives no count, and the default startCount of a record.
	/// </summary>
	private const int defaultStartCount = 1;

	[SerializeField]
	private Prefab[] prefabs;

	/// <summary>
	/// Keyed by source object; an entry is added only when InitPrefab runs on a record with a
	/// non-null source.
	/// </summary>
	private Dictionary<GameObject, Prefab> sampleToPrefabMap;

	/// <summary>
	/// Keyed by every copy made through CreateNewInstance; Destroy ignores objects that are not in
	/// here.
	/// </summary>
	private Dictionary<GameObject, Prefab> instanceToPrefabMap;

	public static PrefabsFactory Instance;

	private void Awake()
	{
		Instance = this;
		sampleToPrefabMap = new Dictionary<GameObject, Prefab>();
		instanceToPrefabMap = new Dictionary<GameObject, Prefab>();
	}

	/// <summary>
	/// Creates a holder named after the source plus "_Warehouse", parented under the factory at its
	/// local origin, then creates the lists, fills the free list with startCount inactive copies
	/// and registers the record. A record with a null source is left untouched and unregistered,
	/// and adding a source that is already mapped throws, because Dictionary.Add rejects duplicate
	/// keys.
	/// </summary>
	private void InitPrefab(Prefab p)
	{
		if (p.sampleGO != null)
		{
			p.parent = new GameObject(p.sampleGO.name + "_Warehouse");
			p.parent.transform.SetParent(transform);
			p.parent.transform.localPosition = default(Vector3);
			p.freeGO = new LinkedList<GameObject>();
			p.usedGO = new LinkedList<GameObject>();
			for (int i = 0; i < p.startCount; i++)
			{
				p.CreateNewInstance();
			}
			sampleToPrefabMap.Add(p.sampleGO, p);
		}
	}

	/// <summary>
	/// maxCount becomes this record's batch size, used for the first fill and again each time the
	/// free list runs dry.
	/// </summary>
	private Prefab CreateNewPrefab(GameObject sample, int maxCount = defaultStartCount)
	{
		Prefab prefab = new Prefab();
		prefab.sampleGO = sample;
		prefab.startCount = maxCount;
		InitPrefab(prefab);
		return prefab;
	}

	/// <summary>
	/// The count only matters on the first call for a source; later calls reuse the stored record
	/// and ignore it. For example, Instantiate(bullet, 5) on a new source creates five copies,
	/// hands out one and leaves four free.
	/// </summary>
	public static GameObject Instantiate(GameObject sample, int maxCount = defaultStartCount)
	{
		Prefab prefab;
		if (Instance.sampleToPrefabMap.ContainsKey(sample))
		{
			prefab = Instance.sampleToPrefabMap[sample];
		}
		else
		{
			prefab = Instance.CreateNewPrefab(sample, maxCount);
		}
		return prefab.GetInstance();
	}

	/// <summary>
	/// Position and rotation are set in world space after the pooled copy has already been
	/// activated.
	/// </summary>
	public static GameObject Instantiate(GameObject sample, Vector3 position, Quaternion rotation)
	{
		GameObject gameObject = Instantiate(sample, defaultStartCount);
		gameObject.transform.position = position;
		gameObject.transform.rotation = rotation;
		return gameObject;
	}

	public static GameObject Instantiate(GameObject sample, Vector3 position)
	{
		GameObject gameObject = Instantiate(sample, defaultStartCount);
		gameObject.transform.position = position;
		return gameObject;
	}

	/// <summary>
	/// Running tweens on the copy are stopped before it is pooled, so an animation does not keep
	/// moving a free copy.
	/// </summary>
	public static void Destroy(GameObject go)
	{
		if (Instance.instanceToPrefabMap.ContainsKey(go))
		{
			Prefab prefab = Instance.instanceToPrefabMap[go];
			iTween.Stop(go);
			bTween.instance.Stop(go);
			prefab.Destroy(go);
		}
	}

	/// <summary>
	/// The wait runs as a coroutine on the factory's own object, and afterwards goes through the
	/// same map check as Destroy(go).
	/// </summary>
	public static void Destroy(GameObject go, float delay)
	{
		Instance.StartCoroutine(DestroyWithDelay(go, delay));
	}

	private static IEnumerator DestroyWithDelay(GameObject go, float delay)
	{
		yield return new WaitForSeconds(delay);
		Destroy(go);
	}

	/// <summary>
	/// Called by each record's CreateNewInstance; registering the same object twice throws.
	/// </summary>
	public static void AddNewInstance(GameObject instance, Prefab p)
	{
		Instance.instanceToPrefabMap.Add(instance, p);
	}

	/// <summary>
	/// Returns every handed-out copy of every registered record to its free list.
	/// </summary>
	public static void DestroyAll()
	{
		foreach (Prefab value in Instance.sampleToPrefabMap.Values)
		{
			value.DestroyAll();
		}
	}

	/// <summary>
	/// Activates every free copy of every registered record and moves each one to its used list.
	/// </summary>
	private void ActiveAll()
	{
		foreach (Prefab value in sampleToPrefabMap.Values)
		{
			value.ActiveAll();
		}
	}

	/// <summary>
	/// Pool state for one source object. InitPrefab builds the holder and both lists, so a record
	/// must go through it before any of its methods are used.
	/// </summary>
	[Serializable]
	public class Prefab
	{
		public GameObject sampleGO;

		[HideInInspector]
		public GameObject parent;

		[HideInInspector]
		public LinkedList<GameObject> freeGO;

		[HideInInspector]
		public LinkedList<GameObject> usedGO;

		public int startCount = defaultStartCount;

		/// <summary>
		/// Takes the oldest free copy from the front of the free list and appends it to the used
		/// list. When none are free, it first creates startCount new copies and then takes the
		/// first of them: with startCount 3 and an empty free list, two copies stay free after the
		/// call.
		/// </summary>
		public GameObject GetInstance()
		{
			if (freeGO.Count > 0)
			{
				GameObject value = freeGO.First.Value;
				freeGO.RemoveFirst();
				usedGO.AddLast(value);
				value.SetActive(true);
				return value;
			}
			for (int i = 0; i < startCount; i++)
			{
				CreateNewInstance();
			}
			GameObject newInstance = freeGO.First.Value;
			freeGO.RemoveFirst();
			usedGO.AddLast(newInstance);
			newInstance.SetActive(true);
			return newInstance;
		}

		/// <summary>
		/// Each new copy starts inactive, parented to the holder at its origin, appended to the
		/// free list and registered in the factory's copy map.
		/// </summary>
		public void CreateNewInstance()
		{
			GameObject gameObject = (GameObject)UnityEngine.Object.Instantiate(sampleGO, sampleGO.transform.position, sampleGO.transform.rotation);
			gameObject.transform.SetParent(parent.transform);
			gameObject.transform.localPosition = default(Vector3);
			gameObject.SetActive(false);
			freeGO.AddLast(gameObject);
			AddNewInstance(gameObject, this);
		}

		/// <summary>
		/// Resets parent, local position and scale, so the next GetInstance hands out a copy in a
		/// known state. Nothing happens when the copy or the holder is null, and the copy stays in
		/// the factory's copy map.
		/// </summary>
		public void Destroy(GameObject go)
		{
			if (go != null && parent != null)
			{
				go.transform.SetParent(parent.transform);
				go.transform.localPosition = default(Vector3);
				go.transform.localScale = Vector3.one;
				go.SetActive(false);
				usedGO.Remove(go);
				freeGO.AddLast(go);
			}
		}

		public void DestroyAll()
		{
			// A snapshot of the list is walked because Destroy removes entries from usedGO during
			// the loop.
			LinkedList<GameObject> linkedList = new LinkedList<GameObject>(usedGO);
			for (LinkedListNode<GameObject> linkedListNode = linkedList.First; linkedListNode != null; linkedListNode = linkedListNode.Next)
			{
				Destroy(linkedListNode.Value);
			}
			linkedList.Clear();
		}

		/// <summary>
		/// Moves a copy from the free list to the used list and activates it, without returning it
		/// to a caller.
		/// </summary>
		public void Active(GameObject go)
		{
			go.SetActive(true);
			freeGO.Remove(go);
			usedGO.AddLast(go);
		}

		public void ActiveAll()
		{
			// A snapshot is walked because Active removes entries from freeGO during the loop.
			LinkedList<GameObject> linkedList = new LinkedList<GameObject>(freeGO);
			for (LinkedListNode<GameObject> linkedListNode = linkedList.First; linkedListNode != null; linkedListNode = linkedListNode.Next)
			{
				Active(linkedListNode.Value);
			}
			linkedList.Clear();
		}
	}
}
