/*
 * Counts game time since the last mystery box and turns it into a chance from 0 to 1, through
 * static members.
 */
using System;
using UnityEngine;

public class MagicBoxTimer : MonoBehaviour {

	[Range(0.3f,4.5f)]
	[SerializeField]
	float  _minTimeToSpawn;
	[SerializeField][Range(0.3f,4.5f)]
	float _maxTimeToSpawn;

	/// <summary>
	/// Static, so every caller shares one timer; GetMisteryBoxChance needs a live instance.
	/// </summary>
	private static float _currentTimer;
	
    private static MagicBoxTimer instance;
    private void Start() 
	{
		instance = this;

		GetComponent<MovementController>().EventGotMisteryBox += GotMagicBox;
	}

	void OnDestroy()
	{
		instance = null;
		GetComponent<MovementController>().EventGotMisteryBox -= GotMagicBox;
	}

	void Update()
	{
		_currentTimer += GameTime.DeltaTime;
	}

	public static float GetMisteryBoxChance()
	{
		// With a min of 1, a max of 3 and 2 seconds elapsed the chance is 0.5; below min it is 0,
		// past max it is 1.
		return Mathf.InverseLerp(instance._minTimeToSpawn, instance._maxTimeToSpawn, _currentTimer);
	}

	public void GotMagicBox()
	{
		_currentTimer = 0;
	}
}
