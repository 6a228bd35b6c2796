/*
 * Lists the current mission set's missions as stacked rows and shows its multiplier reward,
 * rebuilding the list on every enable. Show stores whether to auto-open before activating, so
 * OnEnable can read it. With a tween assigned, auto-open waits one second, plays the tween
 * forward, waits two more seconds and closes; otherwise the popup closes right away. Without a
 * tween, Close deactivates the object instead.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class MissionsPopupController : MonoBehaviour {

	[SerializeField] private Transform _listAnchor;
	[SerializeField] private GameObject _missionListItem;
	[SerializeField] private UILabel _missionSetRewardLabel;
	[SerializeField] private UITweener _tweenAnimation;

	private bool _open;

	#region MonoBehaviour
	private void OnEnable() {
		ShowMissions();
		if( _tweenAnimation != null ) {
			// _open keeps the value from the last Show, so re-enabling by other means reuses it.
			if( _open ) {
				StartCoroutine( AutoOpenClose() );
			} else {
				Close();
			}
		}
	}
	#endregion

	#region Methods
	private void ShowMissions() {
		// Destroy items
		foreach( Transform child in _listAnchor ) {
			Destroy( child.gameObject );
		}
		
		// If there is a current mission set
		if( RunnerApp.Instance != null && RunnerApp.Instance.PlayerProfile.CurrentMissionSet != null ) {

			int pos = 0;
			GameObject item;
			
			// The label reads "x" followed by the multiplier, for example "x2" for a multiplier of
			// 2.
			_missionSetRewardLabel.text = "x" + RunnerApp.Instance.PlayerProfile.CurrentMissionSet.Data.MultiplierReward;

			foreach( IMission mission in RunnerApp.Instance.PlayerProfile.CurrentMissionSet.Missions ) {
				item = InstantiateListItem( pos++ );
				MissionListItem missionItem = item.GetComponent< MissionListItem >();
				missionItem.SetMission( mission );
			}
		}
	}

	public void Close() {
		if( _tweenAnimation != null ) {

			// Reverses only a popup last played forward, so calling Close again does not replay
			// the closing tween.
			if( _tweenAnimation.direction == AnimationOrTween.Direction.Forward ) {
				_tweenAnimation.Play( false );
			} 
		} else {
			Hide();
		}
	}

	public void Toggle() {
		if( _tweenAnimation != null ) {
			// Plays forward when the tween last ran in reverse, and in reverse otherwise.
			_tweenAnimation.Play( _tweenAnimation.direction == AnimationOrTween.Direction.Reverse );
		}
	}

	private void AnimationFinished() {
		if( _tweenAnimation != null ) {
		
		}
	}

	public void Show( bool open = false ) {
		_open = open;

		gameObject.SetActive( true );
	}

	private IEnumerator AutoOpenClose() {
		yield return new WaitForSeconds( 1.0f );
		_tweenAnimation.Play( true );

		yield return new WaitForSeconds( 2.0f );
		Close();
	}

	public void Hide() {
		gameObject.SetActive( false );
	}

	/// <summary>
	/// Rows are placed as on the leaderboard: row pos moves down pos times its scaled collider
	/// height, so pos 3 sits three rows below the anchor.
	/// </summary>
	private GameObject InstantiateListItem( int pos ) {
		GameObject item = Instantiate( _missionListItem ) as GameObject;
		item.transform.parent = _listAnchor;
		item.transform.localPosition = Vector3.zero;
							
		item.transform.Translate( new Vector3( 
			0.0f, 
			-( item.collider.bounds.size.y * item.transform.localScale.y ) * pos, 
			0.0f ) );

		return item;
	}
	#endregion
}
