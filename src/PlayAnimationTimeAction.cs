/*
 * Timed step that stops an animation and restarts it when _play is set, so with _play false it
 * only stops; Reset rewinds it to the start.
 */
using UnityEngine;

public class PlayAnimationTimeAction : ATimeAction {
    [SerializeField]
    private Animation _animation;
    [SerializeField]
    private bool _play;

    public override void Execute() {
        _animation.Stop();
        if (_play) {
            _animation.Play();
        }
    }

    public override void Reset() {
        _animation.Rewind();
    }
}
