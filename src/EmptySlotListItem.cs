/*
 * Forwards the slot's press and click handlers to two optional callbacks.
 */
using UnityEngine;

public class EmptySlotListItem : MonoBehaviour
{
	public System.Action ScrollStartedEvent;
	
	public System.Action TapSlotEvent;
	
	
	private void ItemPressed()
	{
		if(ScrollStartedEvent != null)
		{
			ScrollStartedEvent();
		}
	}
	
	
	private void ItemClick()
	{
		if(TapSlotEvent != null)
		{
			TapSlotEvent();
		}
	}
}
