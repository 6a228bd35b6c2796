using UnityEngine;

/// <summary>
/// Base of the game-wide service singletons (sound, store, missions, pets, events, notifications, tips).
/// </summary>
public class Manager<T> : Singleton<T> where T : MonoBehaviour
{
}
