// Stand-in for PathologicalGames PoolManager: PoolManager.Pools, the table of every live SpawnPool by
// name. A SpawnPool puts itself in the table when it wakes (under its GameObject's name) and leaves it
// when destroyed; Pools.Create(name) makes a new pool object of that name, Pools.Destroy(name)
// destroys the pool object with every instance under it, Pools[name] finds a pool.
using System.Collections.Generic;
using UnityEngine;

public static class PoolManager
{
	public static readonly SpawnPoolsDict Pools = new SpawnPoolsDict();
}

public class SpawnPoolsDict
{
	private readonly Dictionary<string, SpawnPool> _pools = new Dictionary<string, SpawnPool>();

	public SpawnPool this[string poolName]
	{
		get { return _pools[poolName]; }
	}

	public SpawnPool Create(string poolName)
	{
		GameObject go = new GameObject(poolName);
		return go.AddComponent<SpawnPool>();
	}

	public void Destroy(string poolName)
	{
		SpawnPool pool;
		if (_pools.TryGetValue(poolName, out pool))
		{
			_pools.Remove(poolName);
			if (pool != null)
				Object.Destroy(pool.gameObject);
		}
	}

	internal void Add(SpawnPool pool)
	{
		_pools[pool.name] = pool;
	}

	internal void Remove(SpawnPool pool)
	{
		SpawnPool registered;
		if (_pools.TryGetValue(pool.name, out registered) && ReferenceEquals(registered, pool))
			_pools.Remove(pool.name);
	}
}
