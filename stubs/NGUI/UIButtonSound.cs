// Stands in for NGUI's UIButtonSound (the click sound of a button); sound is not played here.
using UnityEngine;

public class UIButtonSound : MonoBehaviour
{
}
