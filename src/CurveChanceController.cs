/*
 * Gives a chance, read from an inspector curve, that rises or falls with time since the last
 * granted request; time counts only after OnRunStart.
 */
using UnityEngine;

public class CurveChanceController : Singleton<CurveChanceController>
{
	[SerializeField]
	private AnimationCurve _chanceCurve;

	private float _elapsedTime;

	private bool _started;

	public bool RequestChildEnable()
	{
		bool result = Random.Range(0f, 1f) <= _chanceCurve.Evaluate(_elapsedTime);
		
		if (result) {
			// A granted request restarts the curve from time zero.
			_elapsedTime = 0;
		}

		return result;
	}
	
	public void OnRunStart()
	{
		_started = true;
	}

	void Update ()
	{
		if (_started) {
			_elapsedTime += GameTime.DeltaTime;
		}
	}
}
