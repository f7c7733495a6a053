using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

/// <summary>
/// Keeps pools of reusable objects made from prefabs; a pool grows when all its objects are in use.
/// </summary>
public class PoolController : MonoBehaviour, IController
{
    private readonly Dictionary<Type, GameObject> _prefabs = new Dictionary<Type, GameObject>();
    private readonly List<IPoolable> _poolObjects = new List<IPoolable>();

    public Type ControllerType => typeof(PoolController);

    public void Initialize() { }

    public void EnableController() { }

    public void DisableController() { }

    public void CreatePool<T>(GameObject prefab, int size) where T : IPoolable
    {
        _prefabs[typeof(T)] = prefab;
        for (int i = 0; i < size; i++) AddPoolObject<T>();
    }

    /// <summary>
    /// Hands an inactive object of the pool, adding a new one when all are in use.
    /// </summary>
    public T GetPoolObject<T>() where T : class, IPoolable
    {
        return GetPoolObjects<T>().FirstOrDefault(poolObject => !poolObject.IsActive) ?? AddPoolObject<T>();
    }

    public IEnumerable<T> GetPoolObjects<T>() where T : IPoolable
    {
        return _poolObjects.OfType<T>();
    }

    private T AddPoolObject<T>() where T : IPoolable
    {
        var poolObject = Instantiate(_prefabs[typeof(T)], transform).GetComponent<T>();
        poolObject.IsActive = false;
        _poolObjects.Add(poolObject);
        return poolObject;
    }
}
