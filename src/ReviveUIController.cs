/*
 * Runs the revive offer: a countdown that raises EventReviveContinue when it runs out, and a
 * revive button that spends extra lives or buys more. A free revive costs nothing, while a paid
 * one costs _currentReviveAmount lives, which starts at 1 and doubles after each paid use up to
 * 80. When lives fall short, the smallest store pack that covers the gap is bought. A successful
 * purchase, or a pending purchase the store reports while this screen is enabled, retries the
 * revive, and a failed or cancelled purchase restarts the countdown.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class ReviveUIController : MonoBehaviour {

	[SerializeField] private string _storeNoEnoughRevivesMessageTextId;
	[SerializeField] private string _storeNoEnoughRevivesTitleTextId;
	[SerializeField] private string _storePurchaseFailTitleTextId;
	[SerializeField] private string _storePurchaseFailMessageTextId;
	[SerializeField] private SFXData _purchaseSucess;
	[SerializeField] private PopupController _popupController;
	[SerializeField] private WaitMessagePopupController _waiMessageController;
	[SerializeField] private List<StoreItemRevive> _revivesOfferPacks;
	[SerializeField] private UILabel _amountLabel;

	[SerializeField] private float _timeoutTime;
	[SerializeField] private UISprite _timeSprite;

	public System.Action EventRevive;
	public System.Action EventReviveContinue;

	/// <summary>
	/// Cost of the next paid revive; it is set only in Awake, so the doubling carries over between
	/// shows of this screen.
	/// </summary>
	private int _currentReviveAmount;

	private bool _freeRevive;

	private float _elapsedTime;
	private bool _countTime;

	private void Awake()
	{
		_currentReviveAmount = 1;
	}

	public void Show(bool free)
	{
		_freeRevive = free;

		if (_timeSprite != null)
		{
			RestartTime();
		}

		gameObject.SetActive(true);
	}

	private void RestartTime()
	{
		_elapsedTime = 0;

		if (_timeSprite != null)
		{
			_timeSprite.fillAmount = 1;
		}

		_countTime = true;
	}

	/// <summary>
	/// Show sets _freeRevive before activating the object, so the label set here matches the
	/// current mode; the store subscription lasts only while the screen is enabled.
	/// </summary>
	private void OnEnable()
	{
		if (_freeRevive)
		{
			_amountLabel.text = "free";
		}
		else
		{
	  		_amountLabel.text = _currentReviveAmount.ToString();
  		}

		if (Singleton<StoreManager>.Instance != null)
		{
			Singleton<StoreManager>.Instance.EventPendingItemBought += OnPendingItemBought;
		}
	}

	private void OnDisable()
	{
		if (Singleton<StoreManager>.Instance != null)
		{
			Singleton<StoreManager>.Instance.EventPendingItemBought -= OnPendingItemBought;
		}
	}

	public void Hide()
	{
		gameObject.SetActive(false);
	}

	/// <summary>
	/// Stops the countdown before trying; if the revive cannot be paid, the purchase flow takes
	/// over and restarts the countdown on failure.
	/// </summary>
	private void OnReviveButton()
	{
		if (Singleton<RunnerApp>.Instance != null)
		{
			_countTime = false;
			if (!ConsumeRevive())
			{
				NotEnoughRevives();
			}
		}
	}

	/// <summary>
	/// Any pending purchase the store completes while this screen is enabled triggers a revive
	/// attempt, whatever the item was.
	/// </summary>
	private void OnPendingItemBought(StoreItemData itemData)
	{
		OnReviveButton();
	}

	private void Update()
	{
		if (_timeSprite != null && _countTime)
		{
			_elapsedTime += GameTime.DeltaTime;

			// With _timeoutTime 5 and 2 seconds elapsed, the fill is 0.6; the timeout fires on the
			// first frame past 5 seconds.
			float progress = Mathf.Clamp01(_elapsedTime / _timeoutTime);

			_timeSprite.fillAmount = 1.0f - progress;

			if (_elapsedTime > _timeoutTime)
			{
				_countTime = false;
				OnReviveContinueButton();
			}
		}
	}

	private bool ConsumeRevive()
	{
		if(_freeRevive)
		{
			if (Singleton<NinjaAnalyticsManager>.Instance != null)
			{
				Singleton<NinjaAnalyticsManager>.Instance.ReviveUsed();
			}

			if (EventRevive != null)
			{
				EventRevive();
			}

			return true;

		} 
		else if (Singleton<RunnerApp>.Instance.PlayerProfile.ExtralLifes >= _currentReviveAmount)
		{
			Singleton<RunnerApp>.Instance.PlayerProfile.ExtralLifes -= _currentReviveAmount;
			Singleton<RunnerApp>.Instance.SaveGame();
			// Costs go 1, 2, 4 and so on up to 64; then 128 clamps to 80, and 80 stays 80.
			_currentReviveAmount = Mathf.Clamp(_currentReviveAmount * 2, 1, 80);

			if (Singleton<NinjaAnalyticsManager>.Instance != null)
			{
				Singleton<NinjaAnalyticsManager>.Instance.ReviveUsed();
			}

			if (EventRevive != null)
			{
				EventRevive();
			}

			return true;
		}

		return false;
	}

	private void OnReviveContinueButton()
	{
		if (EventReviveContinue != null)
		{
			EventReviveContinue();
		}
	}

	private void NotEnoughRevives()
	{
		// Only the shortfall is bought; for example, a cost of 4 with 1 life left needs 3 more.
		int revivesNeeded = _currentReviveAmount - Singleton<RunnerApp>.Instance.PlayerProfile.ExtralLifes;

		int quantity = 1;

		StoreItemRevive revive = FindMinimalPack(revivesNeeded, out quantity);

		BuyItem(revive, quantity);
	}

	private StoreItemRevive FindMinimalPack(int revivesNeeded, out int quantity)
	{
		// Sorts the serialized list in place by Amount and returns the first pack holding at least
		// revivesNeeded. If no pack is big enough, the largest is bought in multiples; for
		// example, 7 needed with a largest pack of 3 gives a quantity of 3.
		_revivesOfferPacks.Sort((x, y) => x.Amount.CompareTo(y.Amount));

		quantity = 1;

		foreach (StoreItemRevive revive in _revivesOfferPacks)
		{
			if (revive.Amount >= revivesNeeded)
			{
				return revive;
			}
		}

		StoreItemRevive biggest = _revivesOfferPacks.Last();

		quantity = Mathf.CeilToInt(revivesNeeded / (float)biggest.Amount);

		return biggest;
	}

	private void BuyItem(StoreItemData item, int quantity = 1)
	{
		if (Singleton<StoreManager>.Instance == null)
			return;
		
		if (Singleton<NinjaAnalyticsManager>.Instance != null)
		{
			Singleton<NinjaAnalyticsManager>.Instance.TryPurchaseItem("RevivePopup", item);
		}

		if(item.IsIap)
		{
			// For IAP items the wait popup follows the store's processing flag, and
			// ShowIapProcessingPopup unsubscribes itself once processing ends.
			Singleton<StoreManager>.Instance.IapProcessing += ShowIapProcessingPopup;
		}

		Singleton<StoreManager>.Instance.Buy(item, delegate(StoreManager.BuyResult result, StoreItemData itemData)
		{
			switch (result)
			{
				case StoreManager.BuyResult.Succeeded:
					if (Singleton<SoundManager>.Instance != null)
					{
						Singleton<SoundManager>.Instance.PlaySoundEffect(_purchaseSucess, 1f);
					}

					if (Singleton<NinjaAnalyticsManager>.Instance != null)
					{
						Singleton<NinjaAnalyticsManager>.Instance.ItemPurchased("RevivePopup", itemData);
					}

					// The retry spends the newly bought lives; if they are still short, another
					// purchase starts.
					OnReviveButton();

					break;

				case StoreManager.BuyResult.FailedAlreadyOwned:
				case StoreManager.BuyResult.FailedIAPDisabled:
				case StoreManager.BuyResult.FailedIAPError:
				case StoreManager.BuyResult.FailedIAPErrorProductInfo:
					RestartTime();
					_popupController.ShowPopup(_storePurchaseFailTitleTextId, _storePurchaseFailMessageTextId, _popupController.PopupOkTextId);
					if (Singleton<NinjaAnalyticsManager>.Instance != null)
					{
						Singleton<NinjaAnalyticsManager>.Instance.PurchasedFail("RevivePopup", itemData, result, Singleton<StoreManager>.Instance.LastIapError);
					}
					break;
					
				case StoreManager.BuyResult.FailedIAPCancelled:
					RestartTime();
					if (Singleton<NinjaAnalyticsManager>.Instance != null)
					{
						Singleton<NinjaAnalyticsManager>.Instance.PurchaseCancel("Store", itemData); 
					}
					break;

				default:
					RestartTime();
					break;
			}
		}, quantity);
	}

	private void ShowIapProcessingPopup(bool processing)
	{
		_waiMessageController.gameObject.SetActive(processing);
		
		if (!processing)
		{
			Singleton<StoreManager>.Instance.IapProcessing -= ShowIapProcessingPopup;
		}
	}
}
