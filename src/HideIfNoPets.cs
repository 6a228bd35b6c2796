using UnityEngine;


/// <summary>
/// This script hides the game object (or desired game object) when the player has no pet
/// </summary>
public class HideIfNoPets : MonoBehaviour {
	// Game object to be hidden if no pet was found
	[SerializeField] private GameObject _object;

	// Use this for initialization
	private void Awake() {
		// Get player equipped pet
		PetData pet = RunnerApp.Instance.PlayerProfile.GetEquippedPet();

		// Show only if there is a pet
		_object.SetActive( pet != null );
	}
}
