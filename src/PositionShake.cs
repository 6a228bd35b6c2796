/*
 * Jitters the object's x and y each frame by a random offset of up to _intensity around a saved
 * centre, keeping its current z, and puts it back on that centre when stopped.
 */
using UnityEngine;

public class PositionShake : MonoBehaviour 
{
	private bool _active = false;
	[SerializeField] private float _intensity = 1.0f;

	private Vector3 _pos;


	public void Shake()
	{
		// A shake already running keeps its centre.
		if (!_active)
		{
			_pos = transform.position;
		}
		_active = true;
	}

	public void StopShake()
	{
		_active = false;
		transform.position = _pos;
	}

	private void Update()
	{
		if (_active)
		{
			Vector2 p = Random.insideUnitCircle * _intensity;
			transform.position = new Vector3(_pos.x + p.x, _pos.y + p.y, transform.position.z);
		}
	}
}
