/*
 * Shows a power-up's icon and stock count on a HUD button and dims the button when it is disabled.
 * Setup copies the power-up's icon sprite under the anchor, replacing any earlier copy. It also
 * records the source colour, so SetEnable can restore that colour or drop its alpha to 0.4.
 * SetEnable needs Setup to have created an icon first.
 */
using UnityEngine;

public class PowerUpHudButton : MonoBehaviour 
{
	[SerializeField] private UILabel _countLabel;

	[SerializeField] private Transform _iconAnchor;

	private GameObject _icon;
	private Color _orginalIconColor;

	public void Setup(PowerUp powerUp, int count)
	{
		// A count of 1 or less hides the label, so "x1" is never shown; a count of 5 shows "x5".
		if (count > 1)
		{
			_countLabel.enabled = true;
			_countLabel.text = "x" + count;
		}
		else
		{
			_countLabel.enabled = false;
		}

		SetIcon(powerUp.Icon);

		_orginalIconColor = powerUp.Icon.color;
	}

	public void SetEnable(bool enabled)
	{
		GetComponent<UIImageButton>().enabled = enabled;
		GetComponent<UIButtonSound>().enabled = enabled;

		if(enabled)
		{
			_icon.GetComponent<UISprite>().color = _orginalIconColor;
		}
		else
		{
			_icon.GetComponent<UISprite>().color = new Color(_orginalIconColor.r, _orginalIconColor.g, _orginalIconColor.b, 0.4f);
		}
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
			// Each new icon is drawn at twice its size; the anchor keeps its own scale.
			_icon.transform.localScale *= 2;
		}
	}

}
