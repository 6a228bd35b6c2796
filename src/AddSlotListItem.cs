/*
 * Relays two list-item interactions to optional delegates: a press raises ScrollStartedEvent and a
 * click raises AddSlotEvent, and a delegate left unset is skipped.
 */
using UnityEngine;
using I2.Loc;

public class AddSlotListItem : MonoBehaviour {
    public System.Action ScrollStartedEvent;
    public System.Action AddSlotEvent;

    private void ItemPressed() {
        if (ScrollStartedEvent != null) {
            ScrollStartedEvent();
        }
    }

    private void ItemClick() {
        if (AddSlotEvent != null) {
            AddSlotEvent();
        }
    }
}
