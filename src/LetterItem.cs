/*
 * A collectible letter for the collect-word daily event. When enabled it textures its mesh with
 * the event word's next letter. On interaction it counts the letter and grants the prize on the
 * fifth one. It then hides its visual and collider until PoolReset or SetStatus shows them again.
 */
using System;
using UnityEngine;

public class LetterItem : MonoBehaviour, IInteractable, IPoolable
{
	[SerializeField]
	private GameObject _visual;

	[SerializeField]
	private SFXData _collectSound;

    [SerializeField]
    private MeshRenderer _mesh;

	public GameObject Visual
	{
		get { return _visual;}
	}

	private void OnEnable()
	{
		// The next letter is the one at the collected count, e.g. with 2 collected, index 2 picks
		// the third character of Param. Past the end of the word the material is left unchanged.
		var letterIndex = Singleton<DailyEventsManager>.Instance.CollectedLetters;
		if (letterIndex < Singleton<DailyEventsManager>.Instance.CurrentEvent.Param.Length)
		{
			char letterChar = Singleton<DailyEventsManager>.Instance.CurrentEvent.Param[letterIndex];
			// The texture is chosen by a name suffix matched without regard to case; if none
			// matches, Find returns null and null is assigned.
			var tex = Singleton<DailyEventsManager>.Instance.Letters.Find(p => p.name.EndsWith(letterChar.ToString(), StringComparison.OrdinalIgnoreCase));
			_mesh.material.mainTexture = tex;
		}
	}
	
	public void Interact(MovementController movementController)
	{

		// The count is raised before the comparison, so the prize comes when the fifth letter is
		// collected.
		if ((++Singleton<DailyEventsManager>.Instance.CollectedLetters) == 5)
		{
			movementController.CollectedMisteryBoxes++;
			Singleton<DailyEventsManager>.Instance.GiveLettersPrize();
		}

        movementController.OnPowerUpCollected();
		
		collider.enabled = false;
		Visual.SetActive(false);
		
		if (Singleton<SoundManager>.Instance != null) {
			Singleton<SoundManager>.Instance.PlaySoundEffect(_collectSound, 1.0f);
		}
	}

    #region IPoolable implementation

    public GameObjectPool Pool { 
        set { 
        } 
    }
    
    public void PoolReset(GameObject original)
	{
		this.collider.enabled = true;
		Visual.SetActive(true);
	}

	/// <summary>
	/// Toggles the collider and visual together, as PoolReset does but with a chosen state.
	/// </summary>
	public void SetStatus(bool active)
	{
		this.collider.enabled = active;
		Visual.SetActive(active);
	}

	#endregion
}
