/*
 * Timed step that sets an object's active state and remembers the previous one, so that Reset can
 * restore it after rewinding child tweeners and clearing child particles.
 */
using UnityEngine;

public class ObjectStateTimeAction : ATimeAction {

    [SerializeField]
    private GameObject _object;
    [SerializeField]
    private bool _state;

    private bool _initialState;

    public override void Execute() {
        // Captured on each Execute, so Reset restores the state seen by the latest Execute.
        _initialState = _object.activeSelf;
        _object.SetActive(_state);
    }

    public override void Reset() {
        // Passing true includes inactive children, since the object may be disabled at this point.
        var uiTweeners = _object.GetComponentsInChildren<UITweener>(true);
        foreach (var u in uiTweeners) {
            u.enabled = true;
            u.Reset();
        }
        var particleSystems = _object.GetComponentsInChildren<ParticleSystem>(true);
        foreach (var p in particleSystems) {
            p.Clear();
        }

        _object.SetActive(_initialState);
    }
}
