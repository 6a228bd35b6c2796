/*
 * After OnRunStart, turns this object each frame toward a target transform's rotation, using an
 * animation curve evaluated at the elapsed time as the blend amount, and stops once that time
 * passes the curve's last key.
 */
using UnityEngine;

public class CharacterLight : MonoBehaviour {
    [SerializeField]
    private Transform _targetLight;
    [SerializeField]
    private AnimationCurve _interpolationCurve;

    private bool _start;
    private float _curveTime;

    void Start() {
        _start = false;
    }

    public void OnRunStart() {
        _start = true;
        _curveTime = 0;
    }

    void Update() {
        if (_start) {
            // Slerps from the current rotation rather than a fixed start, so each frame's curve
            // value is the share of the remaining angle covered; a value of 1 snaps straight to
            // the target.
            transform.rotation = Quaternion.Slerp(transform.rotation, _targetLight.rotation, _interpolationCurve.Evaluate(_curveTime));

            _curveTime += Time.deltaTime;

            // The end time is the last key's time; OnRunStart resets the clock so the turn can
            // play again.
            if (_curveTime > _interpolationCurve.keys[_interpolationCurve.length - 1].time) {
                _start = false;
            }
        }
    }
}
