using UnityEngine;

/// <summary>
/// The pool of the loaded scene. It lives on an object created on first use, so a scene load
/// destroys it together with the instances it kept, and the next scene starts a new one.
/// </summary>
public class SceneGameObjectPool : MonoBehaviour
{
    private static SceneGameObjectPool _current;

    private readonly GameObjectPool _pool = new GameObjectPool();

    public static GameObjectPool Manager
    {
        get
        {
            if (_current == null)
            {
                _current = new GameObject("SceneGameObjectPool").AddComponent<SceneGameObjectPool>();
            }
            return _current._pool;
        }
    }

    private void OnDestroy()
    {
        if (_current == this)
        {
            _current = null;
        }
    }
}
