// Stands in for NGUI's UIWidget: the base of labels, sprites and textures, keeping only the state the game sets and reads.
using UnityEngine;

public class UIWidget : MonoBehaviour
{
    public Color color = Color.white;

    public Transform cachedTransform { get { return transform; } }

    // Widgets are sized by their transform's scale, as NGUI sprites are.
    public Vector2 relativeSize { get { return Vector2.one; } }
}
