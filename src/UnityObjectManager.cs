/*
 * Creates and destroys game objects through direct Unity calls behind IUnityObjectManager, so
 * every instance is new and nothing is kept for reuse.
 */
using UnityEngine;

/// <summary>
/// Plain Instantiate and Destroy, for objects that are not pooled.
/// </summary>
public class UnityObjectManager : IUnityObjectManager
{
    public static readonly IUnityObjectManager Default = new UnityObjectManager();

    public GameObject Instantiate(GameObject original, Vector3 position, Quaternion rotation)
    {
        // The copy starts with the original's transform; the next two lines then set its world
        // position and rotation.
        GameObject instance = Object.Instantiate(original) as GameObject;
        instance.transform.position = position;
        instance.transform.rotation = rotation;
        return instance;
    }

    public void Destroy(GameObject gameObject, float delay)
    {
        Object.Destroy(gameObject, delay);
    }
}
