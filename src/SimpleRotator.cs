/*
 * Spins an object about an axis at a fixed rate while it runs; Stop puts back the rotation that
 * Start recorded.
 */
using UnityEngine;

public class SimpleRotator : MonoBehaviour {

    [SerializeField]
    private Vector3 _axis;
    [SerializeField]
    private float _rotationSpeed;

    private bool _running;
    private Quaternion _orignalRotation;
    // Use this for initialization
    public void Start()
    {
        if (_running)
            return;

        _running = true;
        _orignalRotation = transform.localRotation;
    }

    public void Stop()
    {
        if (!_running)
            return;
        _running = false;
        transform.localRotation = _orignalRotation;
    }

    // Update is called once per frame
    void Update()
    {
        if (!_running)
            return;

        // Multiplying on the right turns the object about its local axis, by _rotationSpeed
        // degrees per second.
        transform.localRotation *= Quaternion.AngleAxis(_rotationSpeed*Time.deltaTime, _axis);
    }
}
