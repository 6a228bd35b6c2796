/*
 * Timed step that sends the configured message name to a receiver object; Reset undoes nothing.
 */
using UnityEngine;

public class CallMethodTimeAction : ATimeAction {

    [SerializeField]
    private GameObject _eventReceiver;
    [SerializeField]
    private string _method;

    public override void Execute() {
        if (_eventReceiver != null) {
            // A receiver with no method of that name causes no error.
            _eventReceiver.SendMessage(_method, SendMessageOptions.DontRequireReceiver);
        }
    }

    public override void Reset() {
    }
}
