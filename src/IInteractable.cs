/// <summary>
/// An object that reacts when a movement controller interacts with it.
/// </summary>
public interface IInteractable {
    void Interact(MovementController movementController);
}
