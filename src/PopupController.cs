/*
 * Shows a popup with a localized title and text and either a left and right button pair or a
 * single middle button, then hides it after a short delay. The click handlers schedule the hide
 * first and only then raise the matching public Action, so a listener can open a new popup from
 * inside its handler. The hide runs as a coroutine on this component, and each ShowPopup stops all
 * of this component's coroutines, so a show always wins over a pending hide. The Popup*TextId
 * properties expose inspector-set text ids that callers pass back in as button labels.
 */
using UnityEngine;

public class PopupController : MonoBehaviour
{
	[SerializeField] private UILabel _titleLabel;
	[SerializeField] private UILabel _textLabel;
	[SerializeField] private UILabel _leftButtonLabel;
	[SerializeField] private UILabel _rightButtonLabel;
	[SerializeField] private UILabel _middleButtonLabel;
	[SerializeField] private UIImageButton _leftButton;
	[SerializeField] private UIImageButton _rightButton;
	[SerializeField] private UIImageButton _middleButton;

	[SerializeField] private string _popupYesTextId;
	public string PopupYesTextId { get { return _popupYesTextId; } }
	[SerializeField] private string _popupNoTextId;
	public string PopupNoTextId { get { return _popupNoTextId; } }
	[SerializeField] private string _popupOkTextId;
	public string PopupOkTextId { get { return _popupOkTextId; } }

	/// <summary>
	/// These stay assigned between popups, so a caller that reuses this popup for a different
	/// question must reassign them before showing it.
	/// </summary>
	public System.Action EventLeftButtonClick;
	public System.Action EventRightButtonClick;
	public System.Action EventMiddleButtonClick;

	/// <summary>
	/// All four arguments are text ids passed through Localization.Localize; the middle button is
	/// hidden, so its label keeps whatever text it had before.
	/// </summary>
	public void ShowPopup(string title, string text, string leftButton, string rightButton)
	{
		_titleLabel.text = Localization.Localize(title);
		_textLabel.text = Localization.Localize(text);

		_leftButtonLabel.text = Localization.Localize(leftButton);
		_rightButtonLabel.text = Localization.Localize(rightButton);

		_leftButton.gameObject.SetActive(true);
		_rightButton.gameObject.SetActive(true);
		_middleButton.gameObject.SetActive(false);

		// A hide still pending from the last popup would close this one.
		StopAllCoroutines();
		gameObject.SetActive(true);
	}

	/// <summary>
	/// Single-button form, as used with PopupOkTextId; the left and right buttons are hidden and
	/// keep their earlier labels.
	/// </summary>
	public void ShowPopup(string title, string text, string middleButton)
	{
		_titleLabel.text = Localization.Localize(title);
		_textLabel.text = Localization.Localize(text);

		_middleButtonLabel.text = Localization.Localize(middleButton);

		_leftButton.gameObject.SetActive(false);
		_rightButton.gameObject.SetActive(false);
		_middleButton.gameObject.SetActive(true);

		StopAllCoroutines();
		gameObject.SetActive(true);
	}

	public void HidePopup()
	{
		// Hiding waits 0.1 seconds through a coroutine; ShowPopup inside that window cancels it.
		SetActiveDelay(gameObject, false, 0.1f);
	}

	/// <summary>
	/// Still true during the 0.1 second hide delay, and false whenever a parent is inactive, even
	/// if this object itself is set active.
	/// </summary>
	public bool IsPopupActive()
	{
		return gameObject.activeInHierarchy;
	}

	/// <summary>
	/// The hide is scheduled before the callback runs, so a handler that calls ShowPopup keeps its
	/// popup.
	/// </summary>
	private void OnLeftButtonClick()
	{
		HidePopup();
		if (EventLeftButtonClick != null)
		{
			EventLeftButtonClick();
		}
	}

	private void OnRightButtonClick()
	{
		HidePopup();
		if (EventRightButtonClick != null)
		{
			EventRightButtonClick();
		}
	}

	private void OnMiddleButtonClick()
	{
		HidePopup();
		if (EventMiddleButtonClick != null)
		{
			EventMiddleButtonClick();
		}
	}

	private void SetActiveDelay(GameObject gameObject, bool active, float delay)
	{
		StartCoroutine(SetActiveDelayCoroutine(gameObject, active, delay));
	}

	/// <summary>
	/// Runs on this component, so the StopAllCoroutines call in ShowPopup cancels it; in every call
	/// shown here the GameObject passed in is the popup's own object.
	/// </summary>
	private System.Collections.IEnumerator SetActiveDelayCoroutine(GameObject gameObject, bool active, float delay)
	{
		yield return new WaitForSeconds(delay);
		gameObject.SetActive(active);
	}

}
