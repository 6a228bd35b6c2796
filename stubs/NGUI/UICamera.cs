// Stands in for NGUI's UICamera, which finds the UI collider under a screen point.
using UnityEngine;

public static class UICamera
{
    // Widgets have no screen layout here, so no screen point lands on a UI collider; buttons are
    // pressed by sending their message (the host's `click`), not by touches.
    public static bool Raycast(Vector3 inPos, out RaycastHit hit)
    {
        hit = new RaycastHit();
        return false;
    }
}
