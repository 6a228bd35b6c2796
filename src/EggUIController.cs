/*
 * Runs the egg-opening screen. Show records the egg count and rarity, activates the object and
 * rolls every pet up front, granting each one and saving. Each tap or button press steps a small
 * state machine through the states WaitingToOpen, Openning, and then WaitingToClose or Done.
 * Update watches the animator to detect when the open animation reaches its waiting state, then
 * reveals the prize. Pets are revealed from the last rolled to the first, because _eggCount is
 * decremented before it is used as an index.
 */
using System.Collections;
using UnityEngine;

public class EggUIController : MonoBehaviour
{
    private enum EggState
    {
        WaitingToOpen,
        Openning,
        WaitingToClose,
        Done
    }
    
	[SerializeField]
	private GameObjectToggle _screenFlash = null;
	
    [SerializeField]
    private Animator _eggAnimator = null;
    
	[SerializeField]
	private GameObject _eggVisual = null;
    
	[SerializeField]
	private GameObject _petInfo = null;
    
	[SerializeField]
	private UIImageButton _collectButton = null;
    
	[SerializeField]
	private GameObject _itemPopAnchor = null;
    
	[SerializeField]
	private ParticleSystem _openEggParticle = null;
    
	[SerializeField]
	private UILabel _tapToOpenLabel = null;
    
	[SerializeField]
	private UILabel _itemNameLabel = null;
    
	[SerializeField]
	private UILabel _itemDescriptionLabel = null;
    
	[SerializeField]
	private string _tapToOpenTextId = null;
    
    [SerializeField]
    private string _tapToContinueTextId = null;
    
	[SerializeField]
	private UILabel _softCurrencyLabel = null;
    
    [SerializeField]
    private SFXData _openSound = null;
    
    [SerializeField]
    private SFXData _knockSound = null;

    [SerializeField]
    private Material _rareEggMaterial = null;

    [SerializeField]
    private Material _eggMaterial = null;

    /// <summary>
    /// Only WaitingToOpen and WaitingToClose react to OpenEgg. Openning advances through Update,
    /// and Done is handled by Collect and Equip.
    /// </summary>
    private EggState _currentState;
    private int _eggCount;
    private System.Collections.Generic.List<PetData> _pets;
    private bool _rare;
    private bool _firstPet;
    
	/// <summary>
	/// Hashes are computed once so the animator calls avoid a string lookup each time.
	/// </summary>
	private static readonly int OpenParam = Animator.StringToHash( "Open" );
	private static readonly int WaitOpenedState = Animator.StringToHash( "Base Layer.WaitOpened" );
    
    public System.Action<PetData> EventReceiveItem;
    public System.Action EventAllCollected;
    
    
    private void Awake()
    {
        _pets = new System.Collections.Generic.List<PetData>();
    }
    
    
    /// <summary>
    /// Show sets _rare before calling SetActive, so the egg material chosen here already reflects
    /// the new egg. Clearing _pets here has to happen before PickPet fills it.
    /// </summary>
    private void OnEnable()
    {
        _eggAnimator.SetBool(OpenParam, false);
        UpdateCurrencyIndicator();

        var renderers = _eggVisual.GetComponentsInChildren<Renderer>(true);

        foreach (var renderer in renderers)
        {
            renderer.material = _rare ? _rareEggMaterial : _eggMaterial;
        }

        _pets.Clear();
        Reset();
    }
    
    
    public void Show(StoreItemEgg itemEgg, PetData.PetTier tier, bool autoOpen = false)
    {
        _eggCount = itemEgg.Amount;
        _rare = itemEgg.Rare;
        gameObject.SetActive(true);
        // PickPet must come after SetActive. Otherwise the OnEnable above would clear the freshly
        // rolled pets.
        PickPet(itemEgg.Amount, tier);
        
        if(autoOpen)
        {
            // Invoke calls EggTap by name after half a second, so the egg opens without a tap.
            Invoke("EggTap", 0.5f);
        }
    }


    public void Hide()
    {
        gameObject.SetActive(false);
    }
    
    
    private void OpenEgg()
    {
        switch(_currentState)
        {
        case EggState.WaitingToOpen:
            // Decrementing first turns the count into the index of the pet to reveal. With 2 eggs,
            // the first tap shows _pets[1] and the second shows _pets[0].
            _eggCount--;
            OpenPetVisual();
            _eggAnimator.SetBool( OpenParam, true );
            _currentState = EggState.Openning;
            
            if(SoundManager.Instance != null)
            {
                SoundManager.Instance.PlaySoundEffect(_openSound, 1f);
            }
            
            break;
        
        // After a prize is shown and eggs remain, the next press rebuilds the closed egg for the
        // next reveal.
        case EggState.WaitingToClose:
            _screenFlash.EnableGameObject();
            Reset();
            break;
        }
    }
    
    
    private void PickPet(int amount, PetData.PetTier tier)
    {
        for(int c = 0; c < amount; c++)
        {
            // Every pet is granted and saved here, before any egg is visibly opened. The reveal
            // only displays what was already rolled.
            if (_rare)
            {
                _pets.Add(PetManager.Instance.OpenRareEgg());
            }
            else
            {
                _pets.Add(PetManager.Instance.OpenEgg(tier));
            }

            // Index c matches the pet just added only because _pets was emptied in OnEnable.
            RunnerApp.Instance.PlayerProfile.CollectPet(_pets[c], 1);

            // Equips this pet and flags _firstPet when the profile reports no equipped pet.
            // ShowPrizeFeedback then hides the collect button for that reveal.
            if(RunnerApp.Instance.PlayerProfile.GetEquippedPet() == null)
            {
                _firstPet = true;
                RunnerApp.Instance.PlayerProfile.SetPetEquipped(_pets[c], true);
            }
        
            RunnerApp.Instance.SaveGame();

            if(NinjaAnalyticsManager.Instance != null)
            {
                if(_rare)
                {
                    NinjaAnalyticsManager.Instance.PurchaseRarePetEgg(_pets[c].Name);
                }
                else
                {
                    NinjaAnalyticsManager.Instance.PurchasePetEgg(_pets[c].Name);
                }

                NinjaAnalyticsManager.Instance.PetUnlocked(RunnerApp.Instance.PlayerProfile.GetTotalUnlockedPets(), PlayerPrefs.GetInt("RunsCountSaveKey", 0));
            }
        }
    }
    
    
    /// <summary>
    /// Destroys the previous pet visual, returns the egg to its closed pose and restarts the
    /// knocking loop. It also clears _firstPet, so only the first reveal after Show can hide the
    /// collect button.
    /// </summary>
    private void Reset()
    {
        foreach(Transform itemPopTransform in _itemPopAnchor.transform)
        {
            Destroy(itemPopTransform.gameObject);
        }

        _eggVisual.SetActive(true);
        _eggAnimator.gameObject.SetActive(true);
        _eggAnimator.SetBool( OpenParam, false );
        _petInfo.SetActive(false);
        _openEggParticle.Stop();
        _tapToOpenLabel.text = Localization.Localize(_tapToOpenTextId);
        _itemNameLabel.enabled = false;
        _currentState = EggState.WaitingToOpen;
        _firstPet = false;
        StartCoroutine(EggKnockSound(2.15f));
    }
    
    
    /// <summary>
    /// Knocks at a fixed interval until the state leaves WaitingToOpen. The loop ends on its own
    /// once a tap starts the opening.
    /// </summary>
    private IEnumerator EggKnockSound(float delay)
    {
        while(_currentState == EggState.WaitingToOpen)
        {
            SoundManager.Instance.PlaySoundEffect(_knockSound, 1f);
            yield return new WaitForSeconds(delay);
        }
    }
    
    
    private IEnumerator PlaySoundDelay(SFXData sound, float pitch, float delay)
    {
        yield return new WaitForSeconds(delay);
        SoundManager.Instance.PlaySoundEffect(sound, pitch);
    }
    
    
    /// <summary>
    /// The pet visual is parented under _itemPopAnchor so that Reset can find and destroy it.
    /// </summary>
    private void OpenPetVisual()
    {
        GameObject petVisual = (GameObject) Instantiate(_pets[_eggCount].PetUIPrefab);
        petVisual.transform.parent = _itemPopAnchor.transform;
        petVisual.transform.localPosition = Vector3.zero;
        _openEggParticle.Play();
        
        if(RunnerApp.Instance != null)
        {
            _itemNameLabel.text = _pets[_eggCount].Name;
            _itemDescriptionLabel.text = _pets[_eggCount].Details;
        
            if(EventReceiveItem != null)
            {
                EventReceiveItem(_pets[_eggCount]);
            }
        }
    }
    
    
    private void EggTap()
    {
        OpenEgg();
    }
    
    
    private void Collect()
    {
        OpenEgg();
        
        // OpenEgg has no case for Done, so the state is unchanged here. The popup closes only
        // after the final prize has been shown.
        if(_currentState == EggState.Done)
        {
            if(EventAllCollected != null)
            {
                EventAllCollected();
            }
            
            Hide();
        }
    }
    
    
    /// <summary>
    /// Equips the pet currently on display, since _eggCount still indexes it, and then advances
    /// exactly as Collect does.
    /// </summary>
    private void Equip()
    {
        RunnerApp.Instance.PlayerProfile.SetPetEquipped(_pets[_eggCount], true);
        RunnerApp.Instance.SaveGame();
        OpenEgg();
        
        if(_currentState == EggState.Done)
        {
            if(EventAllCollected != null)
            {
                EventAllCollected();
            }
            
            Hide();
        }
    }


    private void UpdateCurrencyIndicator()
    {
        if(RunnerApp.Instance != null) 
        {
            _softCurrencyLabel.text = RunnerApp.Instance.PlayerProfile.SoftCurrency.ToString();
        }
    }
    
    
    private void ShowPrizeFeedback()
    {
        _screenFlash.EnableGameObject();
        _eggVisual.SetActive (false);
        _collectButton.gameObject.SetActive(!_firstPet);
        _petInfo.SetActive(true);
        // The pet's own sound plays one second after the reveal.
        StartCoroutine(PlaySoundDelay(_pets[_eggCount].Sound, _pets[_eggCount].SoundPitch, 1f));
        _tapToOpenLabel.text = string.Empty;
        _itemNameLabel.enabled = true;
        UpdateCurrencyIndicator();
        
        // When no eggs remain, the state becomes Done, and the next Collect or Equip closes the
        // screen.
        if(_eggCount > 0)
        {
            _currentState = EggState.WaitingToClose;
        }
        else
        {
            _currentState = EggState.Done;
        }
    }
    
    
    private void Update()
    {
        var nextState = _eggAnimator.GetNextAnimatorStateInfo( 0 );
        
        // The check on the Openning state makes this fire once per egg, because ShowPrizeFeedback
        // moves the state on straight away.
        if ( _currentState == EggState.Openning && nextState.nameHash == WaitOpenedState && _eggAnimator.GetBool( OpenParam ) )
        {
            ShowPrizeFeedback();
        }
    }
}
