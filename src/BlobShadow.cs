/*
 * Keeps a flat shadow under a target by raycasting straight down from one unit above the target
 * each LateUpdate, placing the shadow on the hit surface and tilting it to the slope. Start
 * records the first hit distance as a baseline. The shadow shrinks as the target rises above that
 * baseline, reaching zero scale when it is far enough off the ground.
 */
using UnityEngine;

[RequireComponent (typeof (Renderer))]
public class BlobShadow : MonoBehaviour {
    [SerializeField]
    private Transform _target;
    [SerializeField]
    private float _shadowResizeFactor = 1.5f;

    private float _initialScale = 1f;
    private float _initialDistance;
    private Vector3 _scale;
    private bool _enabled;

    void Start() {
        _initialScale = transform.localScale.x;
        _initialDistance = UpdateShadowPosition();
        _enabled = true;
    }

    private float UpdateShadowPosition() {
        RaycastHit hit = new RaycastHit();
        Ray ray = new Ray(_target.position + Vector3.up, -Vector3.up);

        // Only colliders in RunnerUtil.PlayerCollisionMask count as ground; on a miss the shadow
        // keeps its old position and the method returns 0.
        if (Physics.Raycast(ray, out hit, Mathf.Infinity, RunnerUtil.PlayerCollisionMask)) {
            // Lifted 0.02 units so the shadow sits just above the surface rather than inside it.
            transform.position = new Vector3(hit.point.x, hit.point.y + 0.02f, hit.point.z);
            transform.localRotation = Quaternion.identity;
            // Tilts around the x axis only, by the angle between up and the surface normal, signed
            // by the normal's z so forward and backward slopes tilt opposite ways.
            transform.Rotate(Mathf.Sign(hit.normal.z) * Vector3.Angle(Vector3.up, hit.normal), 0f, 0f);

            return hit.distance;
        }

        return 0;
    }

    public void DisableShadow() {
        _enabled = false;
        renderer.enabled = false;
    }

    /// <summary>
    /// LateUpdate runs after every Update, so the shadow uses the target's position for this frame.
    /// </summary>
    void LateUpdate() {
        if (_enabled) {
            float worldDistance = UpdateShadowPosition();

            if (worldDistance > _initialDistance) {
                float deltaHitDistance = worldDistance - _initialDistance;

                // Example: initial scale 1, baseline 1, distance 1.4 and factor 1.5 give 1 - 0.6 =
                // 0.4; from a gain of about 0.67 units on, the scale is clamped to 0.
                float newScale = _initialScale - (deltaHitDistance * _shadowResizeFactor);

                if (newScale < 0f) {
                    newScale = 0;
                }

                _scale.x = newScale;
                _scale.y = newScale;
                _scale.z = newScale;
            }
            else {
                // A raycast miss returns 0, which also lands here, so a shadow over empty space
                // keeps full size.
                _scale.x = _initialScale;
                _scale.y = _initialScale;
                _scale.z = _initialScale;
            }

            transform.localScale = _scale;
        }
    }
}
