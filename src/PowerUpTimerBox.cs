/*
 * Displays one time-based power-up's icon and its remaining-time bar. Setup binds the box to a
 * power-up, fills the bar and copies the icon under the anchor. Release unbinds it and leaves the
 * icon and the bar as they are. The two IsProcessingPowerUp overloads let a caller find either the
 * box bound to a given power-up or a free one.
 */
using UnityEngine;

public class PowerUpTimerBox : MonoBehaviour
{
	[SerializeField] private UISlider _progressBar;
	[SerializeField] private UISlicedSprite _background;

	[SerializeField] private Transform _iconAnchor;

	private GameObject _icon;

	private TimeBasedPowerUp _currentPowerUp;

	private Vector3 _targetPosition;

	/// <summary>
	/// Background's local y scale times this box's local y scale, e.g. 40 and 0.5 give 20; scales
	/// of parents above this box are not included.
	/// </summary>
	public float BoxHeight()
	{
		return _background.transform.localScale.y * transform.localScale.y;
	}

	private void SetIcon(UISprite icon)
	{
		if (icon != null)
		{
			if (_icon != null)
			{
				Destroy(_icon);
			}

			_icon = Instantiate(icon.gameObject) as GameObject;
			_icon.transform.parent = _iconAnchor;
			_icon.transform.localPosition = Vector3.zero;
		}
	}

	public bool IsProcessingPowerUp(TimeBasedPowerUp powerUp)
	{
		return powerUp == _currentPowerUp;
	}

	public void Release()
	{
		_currentPowerUp = null;
	}

	public bool IsProcessingPowerUp()
	{
		return _currentPowerUp != null;
	}

	public void Setup(TimeBasedPowerUp powerUp)
	{
		_currentPowerUp = powerUp;
		
		SetProgress(1.0f);

		SetIcon(powerUp.Icon);
	}

	public void Active(bool active)
	{
		gameObject.SetActive(active);
	}

	public void SetProgress(float progress)
	{
		_progressBar.sliderValue = progress;
	}

	public float GetProgress()
	{
		return _progressBar.sliderValue;
	}
}
