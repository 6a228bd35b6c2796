// Stands in for NGUI's UIDraggablePanel: scrolls its content (the children) under the UIPanel's clip window, following
// the scroll bars' values (0 = left/top, 1 = right/bottom) and keeping the window within the content.
using UnityEngine;

public class UIDraggablePanel : MonoBehaviour
{
    public UIScrollBar horizontalScrollBar;
    public UIScrollBar verticalScrollBar;

    private UIPanel _panel;
    private float _appliedX = float.NaN;
    private float _appliedY = float.NaN;

    // NGUI keeps a UIPanel next to the draggable panel.
    public UIPanel panel
    {
        get
        {
            if (_panel == null)
            {
                _panel = GetComponent<UIPanel>();
                if (_panel == null)
                {
                    _panel = gameObject.AddComponent<UIPanel>();
                }
            }
            return _panel;
        }
    }

    // Widgets have no size here, so the content's extent (in the panel's local space) is that of the colliders under it.
    public Bounds bounds
    {
        get
        {
            Bounds result = new Bounds();
            bool any = false;
            foreach (Collider c in GetComponentsInChildren<Collider>())
            {
                if (c.gameObject == gameObject)
                {
                    continue;
                }
                Vector3 min = transform.InverseTransformPoint(c.bounds.min);
                Vector3 max = transform.InverseTransformPoint(c.bounds.max);
                if (!any)
                {
                    result = new Bounds(min, Vector3.zero);
                    any = true;
                }
                result.Encapsulate(min);
                result.Encapsulate(max);
            }
            return result;
        }
    }

    public void ResetPosition()
    {
        Scroll(0f, 0f);
    }

    public void RestrictWithinBounds(bool instant)
    {
        Bounds b = bounds;
        if (b.size == Vector3.zero)
        {
            return;
        }
        Vector4 clip = panel.clipRange;
        Move(Clamp(clip.x, b.min.x + clip.z * 0.5f, b.max.x - clip.z * 0.5f) - clip.x,
             Clamp(clip.y, b.min.y + clip.w * 0.5f, b.max.y - clip.w * 0.5f) - clip.y);
    }

    private void LateUpdate()
    {
        float x = ScrollValue(horizontalScrollBar);
        float y = ScrollValue(verticalScrollBar);
        if (!Same(x, _appliedX) || !Same(y, _appliedY))
        {
            Scroll(x, y);
        }
    }

    // Puts the clip window at the given fraction of the content on each axis whose content is larger than the window (NaN: axis kept).
    private void Scroll(float x, float y)
    {
        Bounds b = bounds;
        Vector4 clip = panel.clipRange;
        float cx = clip.x;
        float cy = clip.y;
        if (!float.IsNaN(x) && b.size.x > clip.z)
        {
            cx = Mathf.Lerp(b.min.x + clip.z * 0.5f, b.max.x - clip.z * 0.5f, x);
        }
        if (!float.IsNaN(y) && b.size.y > clip.w)
        {
            cy = Mathf.Lerp(b.max.y - clip.w * 0.5f, b.min.y + clip.w * 0.5f, y);
        }
        Move(cx - clip.x, cy - clip.y);
    }

    // The content moves one way and the clip window the other, so the window stays where it is on screen.
    private void Move(float dx, float dy)
    {
        Vector4 clip = panel.clipRange;
        transform.localPosition -= new Vector3(dx, dy, 0f);
        clip = new Vector4(clip.x + dx, clip.y + dy, clip.z, clip.w);
        panel.clipRange = clip;

        Bounds b = bounds;
        if (horizontalScrollBar != null && b.size.x > clip.z)
        {
            horizontalScrollBar.scrollValue = (clip.x - b.min.x - clip.z * 0.5f) / (b.size.x - clip.z);
        }
        if (verticalScrollBar != null && b.size.y > clip.w)
        {
            verticalScrollBar.scrollValue = (b.max.y - clip.w * 0.5f - clip.y) / (b.size.y - clip.w);
        }
        _appliedX = ScrollValue(horizontalScrollBar);
        _appliedY = ScrollValue(verticalScrollBar);
    }

    private static float ScrollValue(UIScrollBar bar)
    {
        return bar != null ? bar.scrollValue : float.NaN;
    }

    private static float Clamp(float value, float a, float b)
    {
        return Mathf.Clamp(value, Mathf.Min(a, b), Mathf.Max(a, b));
    }

    private static bool Same(float a, float b)
    {
        return a == b || (float.IsNaN(a) && float.IsNaN(b));
    }
}
