/*
 * Shows a tier as exactly one active star object, and tints the background with PetManager's tier
 * colour when a background sprite is assigned.
 */
using UnityEngine;

public class PetTierIconUIController : MonoBehaviour
{
	[SerializeField] private GameObject _star1;
	[SerializeField] private GameObject _star2;
	[SerializeField] private GameObject _star3;
	[SerializeField] private GameObject _star4;
	[SerializeField] private UISprite _colorBG;

	#region Util

	public void Setup(PetData.PetTier tier)
	{
		if (_colorBG != null)
			_colorBG.color = PetManager.Instance.TierColor(tier);
		switch (tier)
		{
		case PetData.PetTier.Rare:
			_star1.SetActive(false);
			_star2.SetActive(true);
			_star3.SetActive(false);
			_star4.SetActive(false);
			break;
		case PetData.PetTier.SuperRare:
			_star1.SetActive(false);
			_star2.SetActive(false);
			_star3.SetActive(true);
			_star4.SetActive(false);
			break;
		case PetData.PetTier.Legend:
			_star1.SetActive(false);
			_star2.SetActive(false);
			_star3.SetActive(false);
			_star4.SetActive(true);
			break;
		// Any tier other than Rare, SuperRare and Legend lands here and shows only the first star.
		default:
			_star1.SetActive(true);
			_star2.SetActive(false);
			_star3.SetActive(false);
			_star4.SetActive(false);
			break;
		}
	}

	#endregion
}
