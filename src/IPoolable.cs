using UnityEngine;

/// <summary>
/// Component of a pooled object: told its pool when handed out, and reset when an instance is reused.
/// </summary>
public interface IPoolable
{
    GameObjectPool Pool { set; }

    void PoolReset(GameObject original);
}
