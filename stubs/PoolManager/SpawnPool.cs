// Stand-in for PathologicalGames PoolManager's SpawnPool and PrefabPool. A SpawnPool is a component on
// the object that holds the pool's instances; it keeps one PrefabPool per prefab (made on the first
// Spawn of a prefab if CreatePrefabPool was not called for it). Spawn reuses a despawned instance of
// the prefab, or instantiates the prefab, puts it under the pool's transform at the given position and
// rotation, activates it and then sends OnSpawned to every component of the instance and its children
// (as BroadcastMessage would). Despawn deactivates an instance and keeps it under the pool for reuse;
// DespawnAll despawns every instance the pool has out.
using System.Collections.Generic;
using UnityEngine;

public class SpawnPool : MonoBehaviour
{
	private readonly List<PrefabPool> _prefabPools = new List<PrefabPool>();

	void Awake()
	{
		PoolManager.Pools.Add(this);
	}

	void OnDestroy()
	{
		PoolManager.Pools.Remove(this);
	}

	public void CreatePrefabPool(PrefabPool prefabPool)
	{
		if (GetPrefabPool(prefabPool.prefab) == null)
			_prefabPools.Add(prefabPool);
	}

	public Transform Spawn(Transform prefab, Vector3 pos, Quaternion rot)
	{
		PrefabPool prefabPool = GetPrefabPool(prefab);
		if (prefabPool == null)
		{
			prefabPool = new PrefabPool(prefab);
			_prefabPools.Add(prefabPool);
		}

		Transform inst = null;
		while (inst == null && prefabPool.despawned.Count > 0)
		{
			inst = prefabPool.despawned[0];	// null when destroyed meanwhile: then forgotten
			prefabPool.despawned.RemoveAt(0);
		}
		if (inst == null)
			inst = (Transform)Object.Instantiate(prefab, pos, rot);

		inst.parent = transform;
		inst.position = pos;
		inst.rotation = rot;
		prefabPool.spawned.Add(inst);
		inst.gameObject.SetActive(true);
		SendOnSpawned(inst);
		return inst;
	}

	public void Despawn(Transform instance)
	{
		foreach (PrefabPool prefabPool in _prefabPools)
		{
			if (prefabPool.spawned.Remove(instance))
			{
				instance.gameObject.SetActive(false);
				instance.parent = transform;
				prefabPool.despawned.Add(instance);
				return;
			}
		}
		Debug.LogWarning("SpawnPool " + name + ": " + instance.name + " was not spawned by this pool");
	}

	public void DespawnAll()
	{
		foreach (PrefabPool prefabPool in _prefabPools)
		{
			foreach (Transform instance in prefabPool.spawned.ToArray())
			{
				if (instance != null)
					Despawn(instance);
				else
					prefabPool.spawned.Remove(instance);	// destroyed while out
			}
		}
	}

	private PrefabPool GetPrefabPool(Transform prefab)
	{
		foreach (PrefabPool prefabPool in _prefabPools)
		{
			if (prefabPool.prefab == prefab)
				return prefabPool;
		}
		return null;
	}

	private static void SendOnSpawned(Transform inst)
	{
		foreach (Transform t in inst.GetComponentsInChildren<Transform>())
			t.gameObject.SendMessage("OnSpawned");
	}
}

public class PrefabPool
{
	internal readonly Transform prefab;
	internal readonly List<Transform> spawned = new List<Transform>();
	internal readonly List<Transform> despawned = new List<Transform>();

	public PrefabPool(Transform prefab)
	{
		this.prefab = prefab;
	}
}
