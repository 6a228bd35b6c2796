// Stands in for NGUI's UIPanel: keeps its clip window (x, y centre; z, w size, in the panel's local space).
using UnityEngine;

public class UIPanel : MonoBehaviour
{
    public Vector4 clipRange;
}
