/*
 * Binds one daily event's data to a popup and keeps its countdown current. Setup picks the letter
 * layout or the general layout, fills the text and icon, and decides whether the main button opens
 * the store. Update polls the manager's remaining time every frame and hides the popup once it
 * runs out. HideOrGoToStore either raises GotoStoreEvent with the chosen store category or hides
 * the popup.
 */
using UnityEngine;
using System;

public class DailyEventsUIController : MonoBehaviour 
{	
	[SerializeField] 
	private UILabel _title = null;
	
	[SerializeField]
	private UILabel _descriptionOthers = null;

	[SerializeField]
	private UILabel _descriptionLetters = null;

	[SerializeField]
	private UILabel _timeLeft = null;

	[SerializeField]
	private UITexture _icon = null;

	[SerializeField]
	private UITexture[] _letters = null;

	[SerializeField]
	private GameObject _collectLettersGroup = null;

	[SerializeField]
	private GameObject _otherEventsGroup = null;

	[SerializeField]
	private GameObject _checkItButtonGroup = null;

	[SerializeField]
	private GameObject _awesomeButtonGroup = null;

	/// <summary>
	/// Raised by HideOrGoToStore with the category set in Setup. It is an empty string for every
	/// store event except the soft-currency offer.
	/// </summary>
	public Action<string> GotoStoreEvent;

	private bool _gotoStore = false;
	private string _category;

	public void Setup(DailyEventsManager.EventData data)
	{
		if(data.Type == DailyEventsManager.EventType.CollectWord)
		{
			_collectLettersGroup.SetActive(true);
			_otherEventsGroup.SetActive(false);
		}
		else
		{
			_collectLettersGroup.SetActive(false);
			_otherEventsGroup.SetActive(true);
		}

		_title.text = data.Title;
		_descriptionOthers.text = data.Description;
		_descriptionLetters.text = data.Description;
		_icon.mainTexture = data.Image;

		// Each character of Param picks the letter texture whose name ends with it, ignoring case.
		// For "ab", slot 0 gets a texture named like "...A" and slot 1 one like "...B". Param must
		// be no longer than _letters. List.Find yields null when nothing matches.
		if(data.Type == DailyEventsManager.EventType.CollectWord && !string.IsNullOrEmpty(data.Param))
		{
			int index = 0;

			foreach(var letter in data.Param.ToCharArray())
			{
				var texture = DailyEventsManager.Instance.Letters.Find(p => p.name.EndsWith(letter.ToString(), StringComparison.InvariantCultureIgnoreCase));
				
				_letters[index].mainTexture = texture;
				index++;
			}
		}

		// These three event types show the Check It button and route the button press to the
		// store. All other types show the Awesome button, which only closes the popup.
		_gotoStore = (data.Type == DailyEventsManager.EventType.CharacterDay || 
		              data.Type == DailyEventsManager.EventType.SpecialOferRevive || 
		              data.Type == DailyEventsManager.EventType.SpecialOferSoftCurrency);
		
		_checkItButtonGroup.SetActive(_gotoStore);
		_awesomeButtonGroup.SetActive(!_gotoStore);

		if(data.Type == DailyEventsManager.EventType.SpecialOferSoftCurrency)
		{
			_category = StoreUIController.CurrencyCategory;
		}
		else
		{
			_category = string.Empty;
		}
	}

	void Update()
	{
		TimeSpan remaingTime = DailyEventsManager.Instance.RemaningTime();
		// Only Hours, Minutes and Seconds are printed, so any whole days are dropped. A span of
		// 1:05:03 shows as 01:05:03. The bracket tags are NGUI colour markup around the time.
		_timeLeft.text = string.Format("Time left: [ffbb10]{0:00}:{1:00}:{2:00}[-]", remaingTime.Hours, remaingTime.Minutes, remaingTime.Seconds);

		if(remaingTime.TotalSeconds <= 0)
		{
			// Clearing the flag first means a later HideOrGoToStore call closes the popup instead
			// of opening the store for an expired event.
			_gotoStore = false;
			Hide();
		}
	}
	
	public void Show()
	{
		gameObject.SetActive(true);
	}

	public void HideOrGoToStore()
	{
		if(_gotoStore)
		{
			// The store branch does not deactivate the popup itself.
			if(GotoStoreEvent != null)
			{
				GotoStoreEvent(_category);
			}
		}
		else
		{
			gameObject.SetActive(false);
		}
	}

	public void Hide()
	{
		gameObject.SetActive(false);
	}
}
