// Stands in for NGUI's UIImageButton: keeps whether the button can be pressed.
using UnityEngine;

public class UIImageButton : MonoBehaviour
{
    public bool isEnabled = true;
}
