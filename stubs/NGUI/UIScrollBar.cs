// Stands in for NGUI's UIScrollBar: keeps its value; UIDraggablePanel follows it.
using UnityEngine;

public class UIScrollBar : MonoBehaviour
{
    [SerializeField] private float _scrollValue;

    public float scrollValue
    {
        get { return _scrollValue; }
        set { _scrollValue = Mathf.Clamp01(value); }
    }
}
