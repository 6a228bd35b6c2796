/*
 * Queues mission notifications and plays them one at a time through a tween. A coroutine started
 * in Start checks each frame and, while idle, dequeues the next entry, fills the label and icons,
 * and plays the tween forward. When the forward tween finishes, the box stays visible for
 * _visibleTime seconds and then plays back. Finishing the reverse tween sets idle again, so the
 * next queued entry can show. A null entry stands for a completed mission set.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class MissionAlertBox : MonoBehaviour {

	[SerializeField] private UILabel _description;
	[SerializeField] private UITweener _tweenAnimation;
	[SerializeField] private string _missionSetCompleteTextId;

	[SerializeField] private UISprite _iconMissionComplete;
	[SerializeField] private UISprite _iconMissionSetComplete;

	[SerializeField] private float _visibleTime = 1.0f;

	private Queue< IMission > _missionsQueue;
	private bool _idle;

	#region MonoBehaviour
	private void Awake() {
		_missionsQueue = new Queue< IMission >();
		_tweenAnimation.onFinished += OnTweenFinished;

		_idle = true;
	}

	/// <summary>
	/// Checks once per frame for the lifetime of the component, so entries queued while a notice is
	/// showing wait their turn.
	/// </summary>
	private IEnumerator Start() {
		while( true ) {
			if( _idle && _missionsQueue.Count > 0 ) {
				IMission mission = _missionsQueue.Dequeue();
				FillNextMission( mission );
			}

			yield return null;
		}
	}
	#endregion
	
	#region Methods
	public void ShowMissionComplete( IMission mission ) {
		_missionsQueue.Enqueue( mission );
	}

	public void ShowMissionSetComplete() {
		// Null marks a whole set as complete, and FillNextMission branches on it.
		_missionsQueue.Enqueue( null );
	}

	private void HideMission() {
		_tweenAnimation.Play( false );
	}

	private void FillNextMission( IMission mission ) {
		// If it's not mission complete
		if( mission != null ) {
			_description.text = mission.MissionData.Text;

			_iconMissionComplete.gameObject.SetActive( true );
			_iconMissionSetComplete.gameObject.SetActive( false );
		
		} else {
			_description.text = _missionSetCompleteTextId;

			_iconMissionComplete.gameObject.SetActive( false );
			_iconMissionSetComplete.gameObject.SetActive( true );
		}

		// Clearing idle stops the coroutine from dequeuing until the reverse tween has finished.
		_idle = false;
		_tweenAnimation.Play( true );
	}

	/// <summary>
	/// The tween's direction tells which half just ended; forward schedules the hide by method name
	/// after _visibleTime.
	/// </summary>
	private void OnTweenFinished( UITweener tween ) {
		// If it's to show
		if( tween.direction == AnimationOrTween.Direction.Forward ) {
			Invoke( "HideMission", _visibleTime );

		} else {
			_idle = true;
		}
	}
	#endregion
}
