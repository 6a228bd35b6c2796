/*
 * Free-fly camera driven by mouse look and the Horizontal and Vertical axes, with mouse look
 * optionally active only while the right button is held. Pitch is accumulated and clamped, while
 * yaw is added to the current angle. Movement follows the camera's facing and speeds up while
 * input is held, dropping back to the minimum speed when it stops.
 */
using UnityEngine;

public class TestCameraController : MonoBehaviour {
    public enum RotationAxes {
        MouseXAndY = 0,
        MouseX = 1,
        MouseY = 2
    }

    [SerializeField]
    private RotationAxes axes = RotationAxes.MouseXAndY;

    [SerializeField]
    private bool requireRightButton;

    [SerializeField]
    private float sensitivityX = 15F;
    [SerializeField]
    private float sensitivityY = 15F;

    [SerializeField]
    private float minimumY = -60F;
    [SerializeField]
    private float maximumY = 60F;
    /// <summary>
    /// Pitch is tracked here rather than read back from the transform, because Euler angles wrap
    /// around and would not clamp cleanly.
    /// </summary>
    private float rotationY = 0F;

    [SerializeField]
    private float moveAcceleration = 5f;
    [SerializeField]
    private float minMoveSpeed = 10f;
    [SerializeField]
    private float maxMoveSpeed = 30f;
    private float moveSpeed;

    void Update() {
        // Equivalent to "no button required, or the right button is down".
        if (!requireRightButton || (requireRightButton && Input.GetMouseButton(1))) {
            if (axes == RotationAxes.MouseXAndY) {
                float rotationX = transform.localEulerAngles.y + Input.GetAxis("Mouse X") * sensitivityX;

                rotationY += Input.GetAxis("Mouse Y") * sensitivityY;
                rotationY = Mathf.Clamp(rotationY, minimumY, maximumY);

                // Pitch is negated so that a positive Mouse Y tilts the view upward.
                transform.localEulerAngles = new Vector3(-rotationY, rotationX, 0);
            } else if (axes == RotationAxes.MouseX) {
                transform.Rotate(0, Input.GetAxis("Mouse X") * sensitivityX, 0);
            } else {
                rotationY += Input.GetAxis("Mouse Y") * sensitivityY;
                rotationY = Mathf.Clamp(rotationY, minimumY, maximumY);

                transform.localEulerAngles = new Vector3(-rotationY, transform.localEulerAngles.y, 0);
            }
        }

        // The direction is normalised, then its length is clamped to 1 and squared: a half-pressed
        // stick gives 0.25, and a full diagonal of length 1.414 gives 1.
        var move = new Vector3(Input.GetAxis("Horizontal"), 0.0f, Input.GetAxis("Vertical"));
        if (move != Vector3.zero) {
            var magnitude = move.magnitude;
            move /= magnitude;
            magnitude = Mathf.Min(1.0f, magnitude);
            magnitude *= magnitude;
            move *= magnitude;
            // Speed grows by the acceleration each second up to the maximum: at 5 per second it
            // goes from 10 to 30 in 4 seconds.
            moveSpeed += moveAcceleration * Time.deltaTime;
            moveSpeed = Mathf.Min(maxMoveSpeed, moveSpeed);
            // Rotating into camera space makes forward input follow the pitch as well as the yaw.
            var forward = transform.rotation * move;
            transform.position += forward * moveSpeed * Time.deltaTime;
            
        } else {
            // Releasing all movement input restarts the next movement at the minimum speed.
            moveSpeed = minMoveSpeed;
        }
    }

    void Start() {
        // Make the rigid body not change rotation
        if (rigidbody) {
            rigidbody.freezeRotation = true;
        }
    }
}
