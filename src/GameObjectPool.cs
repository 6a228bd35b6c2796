using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Reuses instances of prefabs: Destroy deactivates an instance and keeps it, Instantiate hands a
/// kept one out again (after PoolReset on its IPoolable components) before creating a new one.
/// </summary>
public class GameObjectPool : IUnityObjectManager
{
    private readonly Dictionary<GameObject, Stack<GameObject>> _freeInstances = new Dictionary<GameObject, Stack<GameObject>>();
    private readonly Dictionary<GameObject, GameObject> _originals = new Dictionary<GameObject, GameObject>();

    public GameObject Instantiate(GameObject original, Vector3 position, Quaternion rotation)
    {
        GameObject instance = null;
        Stack<GameObject> free = FreeInstances(original);
        // Instances destroyed behind the pool's back compare equal to null and are dropped.
        while (instance == null && free.Count > 0)
        {
            instance = free.Pop();
        }

        bool reused = instance != null;
        if (!reused)
        {
            instance = Object.Instantiate(original) as GameObject;
            _originals[instance] = original;
        }

        instance.transform.position = position;
        instance.transform.rotation = rotation;
        foreach (MonoBehaviour behaviour in instance.GetComponentsInChildren<MonoBehaviour>(true))
        {
            IPoolable poolable = behaviour as IPoolable;
            if (poolable != null)
            {
                poolable.Pool = this;
                if (reused)
                {
                    poolable.PoolReset(original);
                }
            }
        }
        instance.SetActive(true);
        return instance;
    }

    /// <summary>
    /// Objects this pool did not create are destroyed for real.
    /// </summary>
    public void Destroy(GameObject gameObject, float delay)
    {
        GameObject original;
        if (!_originals.TryGetValue(gameObject, out original))
        {
            Object.Destroy(gameObject, delay);
            return;
        }

        MonoBehaviour behaviour = gameObject.GetComponent<MonoBehaviour>();
        if (delay > 0f && behaviour != null && gameObject.activeInHierarchy)
        {
            behaviour.StartCoroutine(ReturnLater(gameObject, delay));
            return;
        }

        Stack<GameObject> free = FreeInstances(original);
        if (!free.Contains(gameObject))
        {
            gameObject.SetActive(false);
            free.Push(gameObject);
        }
    }

    private IEnumerator ReturnLater(GameObject gameObject, float delay)
    {
        yield return new WaitForSeconds(delay);
        Destroy(gameObject, 0f);
    }

    private Stack<GameObject> FreeInstances(GameObject original)
    {
        Stack<GameObject> free;
        if (!_freeInstances.TryGetValue(original, out free))
        {
            free = new Stack<GameObject>();
            _freeInstances.Add(original, free);
        }
        return free;
    }
}
