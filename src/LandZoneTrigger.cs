/*
 * An interactable zone that makes the movement controller that touches it land.
 */
using UnityEngine;

public class LandZoneTrigger : MonoBehaviour, IInteractable
{
    public void Interact(MovementController movementController)
    {
        movementController.Land();
    }
}
