/*
 * Receives recognised gestures and screen taps at a given position.
 */
using UnityEngine;

public interface IInputInterface
{
    void HandleGesture(Gesture.GestureData data);

    void HandleTap(Vector2 position);
}
