/*
 * Sends a named message when Escape or Return is released, depending on the chosen trigger. The
 * message goes either to one target object or to that object and its children.
 */
using UnityEngine;

/// <summary>
/// Sample script showing how easy it is to implement a standard button that activates when pressed.
/// </summary>

[AddComponentMenu("NGUI/Interaction/Button Message Key")]
public class UIKeyButtonMessage : MonoBehaviour
{
	public enum Trigger
	{
		OnKeyEscape,
		OnKeyReturn,
    }
	
	public GameObject target;
	public string functionName;
	public Trigger trigger;
	public bool includeChildren = false;

    void Update ()
    {
		if (Input.GetKeyUp(KeyCode.Escape))
        {
            if (trigger == Trigger.OnKeyEscape)
            {
                 Send();
            }
		}

        if (Input.GetKeyUp(KeyCode.Return))
        {
            if (trigger == Trigger.OnKeyReturn)
            {
                Send();
            }
        }
	}

    void Send()
    {
        if (string.IsNullOrEmpty(functionName)) return;
        // If no target is set, this object is used, and it stays assigned for later sends.
        if (target == null) target = gameObject;

        if (includeChildren)
        {
            // The array includes the target itself and, by default, only its active descendants.
            Transform[] transforms = target.GetComponentsInChildren<Transform>();

            for (int i = 0, imax = transforms.Length; i < imax; ++i)
            {
                Transform t = transforms[i];
                // This sender object is passed as the argument, and a missing receiver does not
                // raise an error.
                t.gameObject.SendMessage(functionName, gameObject, SendMessageOptions.DontRequireReceiver);
            }
        }
        else
        {
            target.SendMessage(functionName, gameObject, SendMessageOptions.DontRequireReceiver);
        }
    }
}
