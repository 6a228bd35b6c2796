/*
 * Shows either the owned double-coins badge or the purchase prompt, polling the profile flag each
 * frame and switching only when it changes.
 */
using UnityEngine;

public class DoubleCoinsTopUI : MonoBehaviour 
{
	[SerializeField]
	private GameObject _doubleCoinsPurchase = null;
	
	[SerializeField]
	private GameObject _doubleCoinsOwned = null;

	private bool _lastState;

	private void Start()
	{
		_lastState = RunnerApp.Instance.PlayerProfile.DoubleCoins;

		_doubleCoinsOwned.SetActive(_lastState);
		_doubleCoinsPurchase.SetActive(!_lastState);
	}

	private void Update()
	{
		if(RunnerApp.Instance != null)
		{
			bool state = RunnerApp.Instance.PlayerProfile.DoubleCoins;

			if(state != _lastState)
			{
				_lastState = state;
				_doubleCoinsOwned.SetActive(_lastState);
				_doubleCoinsPurchase.SetActive(!_lastState);
			}
		}
	}
}
