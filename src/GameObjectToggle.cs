/*
 * Switches its own GameObject on or off, first sending a named message to a receiver object when
 * both are set.
 */
using UnityEngine;

public class GameObjectToggle : MonoBehaviour {

    [SerializeField] private GameObject _eventReceiver;
    [SerializeField] private string _callBeforeDisable;
    [SerializeField] private string _callBeforeEnable;

	public void DisableGameObject()
    {
        if (_eventReceiver != null && !string.IsNullOrEmpty(_callBeforeDisable))
        {
            // DontRequireReceiver lets a missing method pass silently. The toggle itself is sent
            // as the argument.
            _eventReceiver.SendMessage(_callBeforeDisable, this, SendMessageOptions.DontRequireReceiver);
        }

        gameObject.SetActive(false);
    }

	public void EnableGameObject()
    {
        if (_eventReceiver != null && !string.IsNullOrEmpty(_callBeforeEnable))
        {
            _eventReceiver.SendMessage(_callBeforeEnable, this, SendMessageOptions.DontRequireReceiver);
        }

        gameObject.SetActive(true);
    }
}
