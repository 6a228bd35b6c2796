/*
 * Sets the interacting MovementController's AutoMaxSpeed to this trigger's configured flag,
 * replacing whatever value it had.
 */
using UnityEngine;

public class AutoMaxSpeedTrigger : MonoBehaviour, IInteractable {
    [SerializeField]
    private bool _autoMaxSpeed;

    public void Interact(MovementController movementController) {
        movementController.AutoMaxSpeed = _autoMaxSpeed;
    }
}
