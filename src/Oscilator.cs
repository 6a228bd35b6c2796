/*
 * Moves an object's local rotation, position and scale along a sine wave, and each of these is
 * active only when its vector is non-zero. Start records the rest pose and Stop restores it. Each
 * frame, Update samples sin(angle)*amplitude+offset and applies it to every active channel.
 */
using UnityEngine;

public class Oscilator : MonoBehaviour {

    [SerializeField]
    private Vector3 rotationAxis;
    [SerializeField]
    private Vector3 positionVector;
    [SerializeField]
    private Vector3 scaleVector;

    [SerializeField]
    private float frequency;
    [SerializeField]
    private float phase;

    [SerializeField]
    private float amplitude;
    [SerializeField]
    private float offset;

    /// <summary>
    /// Wave angle in radians; it starts at phase and grows by frequency per second.
    /// </summary>
    private float _angle;
    private Vector3 _startPosition;
    private Vector3 _startScale;
    private bool _running;
    private Quaternion _orignalRotation;

    void Start()
    {
        if (_running)
            return;

        _angle = phase;
        _startPosition = transform.localPosition;
        _orignalRotation = transform.localRotation;
        _startScale = transform.localScale;
        _running = true;
    }

    public void Stop()
    {
        if (!_running)
            return;
        _running = false;

        transform.localRotation = _orignalRotation;
        transform.localPosition = _startPosition;
        transform.localScale = _startScale;
    }

    // Update is called once per frame
    void Update () {
        if (!_running)
            return;

        // The rotation is set outright in degrees: amplitude 10 and offset 0 at angle pi/2 give 10
        // degrees. The recorded rotation is therefore used only by Stop.
        if (rotationAxis != Vector3.zero)
            transform.localRotation = Quaternion.AngleAxis(Mathf.Sin(_angle)*amplitude + offset, rotationAxis);

        if (positionVector != Vector3.zero)
            transform.localPosition = _startPosition + positionVector*(Mathf.Sin(_angle) * amplitude + offset);

        if (scaleVector != Vector3.zero)
            transform.localScale = _startScale + scaleVector * (Mathf.Sin(_angle) * amplitude + offset);

        _angle += frequency * Time.deltaTime;
    }
}
