using UnityEngine;

/// <summary>
/// Creates and removes game objects, either for real or through a pool.
/// </summary>
public interface IUnityObjectManager
{
    GameObject Instantiate(GameObject original, Vector3 position, Quaternion rotation);

    void Destroy(GameObject gameObject, float delay);
}
