// Stands in for NGUI's UISlider: keeps its value.
using UnityEngine;

public class UISlider : MonoBehaviour
{
    [SerializeField] private float _sliderValue = 1f;

    public float sliderValue
    {
        get { return _sliderValue; }
        set { _sliderValue = Mathf.Clamp01(value); }
    }
}
