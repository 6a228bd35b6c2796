/*
 * Shows the player's score and soft-currency balance on a panel. Show activates the panel, which
 * runs OnEnable (starting the child Animator's "Run" state and refreshing the currency) before the
 * score label is filled. Hide deactivates the panel and then raises TapContinueEvent for any
 * listener.
 */
using UnityEngine;

public class HighScoreUIController : MonoBehaviour {
	[SerializeField] private UILabel _scoreLabel;
	[SerializeField] private UILabel _softCurrencyLabel;

	public System.Action TapContinueEvent;

	private void ScreenTap() {
		Hide();
	}

	public void Show() {
		gameObject.SetActive( true );
		_scoreLabel.text = RunnerApp.Instance.PlayerProfile.Score.ToString();
	}

	public void Hide() {
		gameObject.SetActive( false );

		if( TapContinueEvent != null ) {
			TapContinueEvent();
		}
	}

	private void UpdateCurrencyIndicator() {
		if( RunnerApp.Instance != null ) {
			_softCurrencyLabel.text = RunnerApp.Instance.PlayerProfile.SoftCurrency.ToString();
		}
	}

	private void OnEnable() {
		gameObject.GetComponentInChildren<Animator>().SetBool( "Run", true );
		UpdateCurrencyIndicator();
	}
}
