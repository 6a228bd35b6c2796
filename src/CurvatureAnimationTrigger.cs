/*
 * Hands a configured animation clip to the CurvatureController singleton when interacted with;
 * nothing happens if no such instance exists.
 */
using UnityEngine;

public class CurvatureAnimationTrigger : MonoBehaviour, IInteractable {
    [SerializeField]
    private AnimationClip _clip;

    public void Interact(MovementController movementController) {
        if (Singleton<CurvatureController>.Instance != null) {
            Singleton<CurvatureController>.Instance.PlayAnimationClip(_clip);
        }
    }
}
