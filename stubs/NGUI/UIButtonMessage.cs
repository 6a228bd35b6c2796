// Stands in for NGUI's UIButtonMessage: a click on the button's object sends functionName to target,
// or to the button's own object when target is empty.
using UnityEngine;

public class UIButtonMessage : MonoBehaviour
{
    public GameObject target;
    public string functionName;

    private void OnClick()
    {
        if (enabled && !string.IsNullOrEmpty(functionName))
        {
            GameObject receiver = target != null ? target : gameObject;
            receiver.SendMessage(functionName, gameObject, SendMessageOptions.DontRequireReceiver);
        }
    }
}
