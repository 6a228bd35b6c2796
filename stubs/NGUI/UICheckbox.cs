// Stands in for NGUI's UICheckbox: a click toggles it; a change after Start sends functionName(bool) to eventReceiver.
using UnityEngine;

public class UICheckbox : MonoBehaviour
{
    public GameObject eventReceiver;
    public string functionName = "OnActivate";

    [SerializeField] private bool _checked;
    private bool _started;

    public bool isChecked
    {
        get { return _checked; }
        set
        {
            if (_checked == value)
            {
                return;
            }
            _checked = value;
            // As in NGUI, the state given before Start is the initial one and notifies nobody.
            if (_started && eventReceiver != null && !string.IsNullOrEmpty(functionName))
            {
                eventReceiver.SendMessage(functionName, _checked, SendMessageOptions.DontRequireReceiver);
            }
        }
    }

    private void Start()
    {
        _started = true;
    }

    private void OnClick()
    {
        if (enabled)
        {
            isChecked = !isChecked;
        }
    }
}
