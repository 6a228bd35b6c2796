using System;
using UnityEngine;



/// <summary>
/// Relays gestures and taps to whoever subscribes to the two events; with no subscriber, input is
/// dropped.
/// </summary>
public class InputController : MonoBehaviour, IInputInterface
{
	// Event when a gesture is produced
	public Action<Gesture.GestureData> EventHandleGesture;


	// Event when a tap is on the screen
	public Action<Vector2> EventHandleTap;

	public void HandleGesture(Gesture.GestureData data) 
	{
		if(EventHandleGesture != null)
		{
			EventHandleGesture(data);
		}
	}

	/// <summary>
	/// A tap that hits an NGUI collider is not forwarded, so pressing a button does not also count
	/// as a game tap.
	/// </summary>
	public void HandleTap(Vector2 position) 
	{
		RaycastHit hit = new RaycastHit();

		bool hasRayHit = UICamera.Raycast(new Vector3(position.x, position.y), out hit);
		if (!hasRayHit && EventHandleTap != null)
		{
			EventHandleTap(position);
		}
	}
}
