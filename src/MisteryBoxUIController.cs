/*
 * Runs a mystery-box opening screen as a small state machine. A tap in WaitingToOpen uses up one
 * box, picks a weighted random prize, applies it to the player profile, saves, and plays the open
 * and item-pop animations. Update then eases the box back to its start rotation. Once the open
 * clip reaches its length, Update shows the prize feedback and moves to WaitingToClose, or to Done
 * when no boxes are left. A tap in WaitingToClose resets the screen for the next box, and events
 * report when an item is received, when it is collected and when all are done.
 */
using UnityEngine;
using System;

public class MisteryBoxUIController : MonoBehaviour {

	[Serializable]
	public class MisteryBoxPrize {
		[SerializeField] private StoreItemData _item;
		[SerializeField] private GameObject _itemVisual;
		/// <summary>
		/// Chance is a weight relative to the other prizes and need not sum to 1, since
		/// RandomizePrize draws from the running total.
		/// </summary>
		[SerializeField, Range( 0.0f, 1.0f)] private float _chance;

		public StoreItemData Item { get { return _item; } }
		public GameObject Visual { get { return _itemVisual; } }
		public float Chance { get { return _chance; } set { _chance = value; } }
	}

	/// <summary>
	/// OpenBox has no case for Openning or Done, so taps in those states do nothing.
	/// </summary>
	private enum BoxState {
		WaitingToOpen = 0,
		Openning = 1,
		WaitingToClose = 2,
		Done = 3
	}
	
	[SerializeField] private MisteryBoxPrize[] _prizes;
	[SerializeField] private MisteryBoxPrize _eggPrize;
	[SerializeField] private GameObjectToggle _screenFlash;
	[SerializeField] private Transform _magicBox;
	[SerializeField] private Animation _boxAnimation;
	[SerializeField] private SimpleRotator _rotator;
	[SerializeField] private Oscilator _oscilator;
	[SerializeField] private ParticleSystem _particleEffect;
	[SerializeField] private GameObject _itemPopAnchor;
	[SerializeField] private UILabel _tapToOpenLabel;
	[SerializeField] private UILabel _itemNameLabel;

	[SerializeField] private string _tapToOpenTextId;
	[SerializeField] private string _tapToContinueTextId;
	[SerializeField] private UILabel _softCurrencyLabel;

	[SerializeField] private SFXData _openSound;
	private BoxState _currentState;

	/// <summary>
	/// Boxes left to open; OpenBox decrements it before the prize is picked, so 0 during selection
	/// means this is the last box.
	/// </summary>
	private int _misteryBoxCount;

	private StoreItemData _currentItem;

	// Event called when the item is received but not yet collected
	public Action< StoreItemData > EventReceiveItem;

	// Event called when the item is collected
	public Action< StoreItemData > EventCollectItem;

	// Event called when all items was collected
	public Action EventAllCollected;

	private Quaternion _startBoxRotation;

	private bool _forcePet;

	private static readonly string OpenBoxAnim = "OpenMagicBox";
	private static readonly string ItemPopAnim = "MisteryBoxItemPop";

	#region MonoBehaviour

	/// <summary>
	/// The start rotation must be captured before Reset, which restores the box to it.
	/// </summary>
	private void OnEnable() {
		UpdateCurrencyIndicator();

		_startBoxRotation = _magicBox.localRotation;

		_currentItem = null;

		Reset();
	}
	#endregion

	#region Methods

	/// <summary>
	/// _forcePet is set after activation, which is fine because it is read only when a box opens.
	/// </summary>
	public void Show( int count, bool forcePet = false ) {
		_misteryBoxCount = count;
		gameObject.SetActive( true );
		_forcePet = forcePet;
	}

	public void Show() {
		if( _misteryBoxCount > 0 ) {
			gameObject.SetActive( true );
		}
	}

	public void Hide() {
		gameObject.SetActive( false );
	}

	public void Hide( float delay ) {
		Invoke( "Hide", delay );
	 }

	private void OpenBox() {
		switch( _currentState ) {
		
			case BoxState.WaitingToOpen:
				// Stopping the idle spin and bob leaves rotation to the Lerp in Update.
				_rotator.enabled = false;
				_oscilator.enabled = false;

				// Decrease misteryBox count
				_misteryBoxCount--;

				// Select prize
				SelectPrize();
			
				_boxAnimation.enabled = true;
				// Reset froze both clips at speed 0; this restores playback.
				_boxAnimation[ OpenBoxAnim ].normalizedSpeed = 1.0f;
				_boxAnimation.Play();
				
				_itemPopAnchor.animation.enabled = true;
				_itemPopAnchor.animation[ ItemPopAnim ].normalizedSpeed = 1.0f;
				_itemPopAnchor.animation.Play();

				_currentState = BoxState.Openning;

				if( SoundManager.Instance != null ) {
					SoundManager.Instance.PlaySoundEffect( _openSound );
				}
				break;

			case BoxState.WaitingToClose:
				_screenFlash.EnableGameObject();
				

				// Reset returns to WaitingToOpen, so the next tap opens another box.
				Reset();
			break;
		}
	}

	private void Reset() {
		// Destroy item
		foreach( Transform child in _itemPopAnchor.transform ) {
			Destroy( child.gameObject );
		}

		// Reset component parameters
		_itemPopAnchor.animation[ ItemPopAnim ].enabled = true;
		// Both clips are held enabled at time 0 with speed 0, so their first pose shows without
		// playing.
		_itemPopAnchor.animation[ ItemPopAnim ].speed = 0.0f;
		_itemPopAnchor.animation[ ItemPopAnim ].time = 0.0f;
		
		// Reset component parameters
		_boxAnimation[ OpenBoxAnim ].enabled = true;
		_boxAnimation[ OpenBoxAnim ].speed = 0.0f;
		_boxAnimation[ OpenBoxAnim ].time = 0.0f;

		_tapToOpenLabel.text = Localization.Localize( _tapToOpenTextId );
		_itemNameLabel.enabled = false;
		
		_currentState = BoxState.WaitingToOpen;

		// Reset rotation
		_magicBox.transform.localRotation = _startBoxRotation;

		_rotator.enabled = true;
		_oscilator.enabled = true;
	}

	private void SelectPrize() {
		// Choose the item prize
		MisteryBoxPrize prize = RandomizePrize();
		
		// Reset scale
		_itemPopAnchor.transform.localScale = Vector3.one;

		// Instantiate
		GameObject itemGO = Instantiate( prize.Visual ) as GameObject;
		itemGO.transform.parent = _itemPopAnchor.transform;
		itemGO.transform.localPosition = Vector3.zero;

		// Without RunnerApp the prize is shown but neither applied nor stored, and _currentItem
		// stays null for the collect event.
		if( RunnerApp.Instance != null ) {
			// show the item name
			_itemNameLabel.text = Localization.Localize( prize.Item.GetTitle( RunnerApp.Instance.PlayerProfile ) );

			// apply the item
			prize.Item.Apply( RunnerApp.Instance.PlayerProfile );

			RunnerApp.Instance.SaveGame();
			
			_currentItem = prize.Item;
			// call receive item event
			if( EventReceiveItem != null ) {
				EventReceiveItem( prize.Item );
			}

		}

		// Send analytics
		if( NinjaAnalyticsManager.Instance != null ) {
			NinjaAnalyticsManager.Instance.MisteryBoxPrize( prize.Item.ToString() );
		}
	}

	/// <summary>
	/// A forced pet gives _prizes[4] for every box except the last, which gives _eggPrize; this
	/// requires at least five prizes. Otherwise, the total weight is the sum of all chances plus
	/// 0.5 for each egg prize while the daily egg event is on.
	/// </summary>
	private MisteryBoxPrize RandomizePrize() {
		// Special case for the pet
		if( _forcePet ) {
			
			// If no more boxes give the egg instead
			if( _misteryBoxCount == 0 ) {
				return _eggPrize;
			}

			return _prizes[ 4 ];
		}

		// norm 
		float factor = 0.0f;
		for( int i = 0; i < _prizes.Length; ++i ) {
			float eggBonus = 0.0f;

			// if a daily event with eggs was selected
			if( _prizes[ i ].Item is StoreItemEgg && 
			    DailyEventsManager.Instance.EggChanceInceasedEnabled ) {
				eggBonus = 0.5f;

			} else {
				eggBonus = 0.0f;
			}

			factor += _prizes[ i ].Chance + eggBonus;
		}

		// Get radom number
		float selectedFactor = UnityEngine.Random.Range( 0.0f, factor );

		// This walks the prizes, subtracting each weight from the draw. For example, with weights
		// 0.5, 0.3 and 0.2, a draw of 0.6 skips the first (leaving 0.1) and picks the second.
		for( int i = 0; i < _prizes.Length; ++i ) {
			float eggBonus = 0.0f;
			if( _prizes[ i ].Item is StoreItemEgg && 
			    DailyEventsManager.Instance.EggChanceInceasedEnabled ) {
				eggBonus = 0.5f;

			} else {
				eggBonus = 0.0f;
			}

			if( selectedFactor < _prizes[ i ].Chance + eggBonus ) {
				// Special case for the egg when there is no pet
				if( _prizes[ i ].Item is StoreItemEgg && 
				    RunnerApp.Instance.PlayerProfile.GetEquippedPet() == null ) {
					// An egg drawn while no pet is equipped becomes _prizes[5], so this path needs
					// at least six prizes.
					return _prizes[ 5 ];
				}

				return _prizes[ i ];
			}

			selectedFactor -= _prizes[ i ].Chance + eggBonus;
		}
		
		// Reached when the draw equals the total, which Random.Range's inclusive float maximum
		// allows.
		return _prizes[ 0 ];
	}

	/// <summary>
	/// Scales the chances to sum to 1; for example, 2, 1 and 1 become 0.5, 0.25 and 0.25.
	/// </summary>
	[ContextMenu( "Normalize Porcentages" )]
	public void NormalizeSums() {
		float factor = 0.0f;
		for( int i = 0; i < _prizes.Length; ++i ) {
			factor += _prizes[ i ].Chance;
		}

		foreach( MisteryBoxPrize prize in _prizes ) {
			prize.Chance /= factor;
		}
	}

	/// <summary>
	/// After OpenBox, WaitingToOpen can only mean a WaitingToClose tap just reset the screen, so
	/// the shown item counts as collected. Done is unchanged by OpenBox, so that tap collects the
	/// last item, fires the all-collected event and hides the screen.
	/// </summary>
	private void MisteryBoxTap() {
		OpenBox();
		
		// If it's collecting
		if( _currentState == BoxState.WaitingToOpen || _currentState == BoxState.Done ) {
			if( EventCollectItem != null ) {
				EventCollectItem( _currentItem );
			}
		}

		// If it's all collected
		if( _currentState == BoxState.Done ) {
			if( EventAllCollected != null ) {
				EventAllCollected();
			}

			Hide( 0.1f );
		}
	}

	private void UpdateCurrencyIndicator() {
		if( RunnerApp.Instance != null ) {
			_softCurrencyLabel.text = RunnerApp.Instance.PlayerProfile.SoftCurrency.ToString();
		}
	}

	/// <summary>
	/// Update calls this every frame while Openning, so changing the state here stops repeat calls.
	/// </summary>
	private void ShowPrizeFeedback() {
		_screenFlash.EnableGameObject();

		_particleEffect.Play();
		_tapToOpenLabel.text = Localization.Localize( _tapToContinueTextId );

		_itemNameLabel.enabled = true;
	
		UpdateCurrencyIndicator();

		if( _misteryBoxCount > 0 ) {
			_currentState = BoxState.WaitingToClose;
		} else {
			_currentState = BoxState.Done;
		}
	}
	#endregion

	#region MonoBehaviour
	private void Update() {
		// Rotate box while it's open
		if( _currentState == BoxState.Openning ) {
			// Each frame moves a fraction 4 times GameTime.DeltaTime of the remaining angle toward
			// the start rotation, about 6.4% at a delta of 0.016.
			_magicBox.localRotation = Quaternion.Lerp( 
				_magicBox.localRotation, 
				_startBoxRotation, 
				4.0f * GameTime.DeltaTime );

			if( _boxAnimation[ OpenBoxAnim ].time >= _boxAnimation[ OpenBoxAnim ].length ) {
				ShowPrizeFeedback();
			}
		}
	}
	#endregion
}
