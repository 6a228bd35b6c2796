using UnityEngine;

/// <summary>
/// Component with one live instance reachable through Instance; the last one to wake becomes it.
/// </summary>
public class Singleton<T> : MonoBehaviour where T : MonoBehaviour
{
    public static T Instance { get; private set; }

    protected virtual void Awake()
    {
        Instance = this as T;
    }

    /// <summary>
    /// Only the current instance clears Instance, so destroying an older one leaves it in place.
    /// </summary>
    protected virtual void OnDestroy()
    {
        if (ReferenceEquals(Instance, this))
        {
            Instance = null;
        }
    }
}
