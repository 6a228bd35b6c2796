/*
 * Shows details for one pet. Show stores the pet and an in-use flag, spawns its UI model and fills
 * the labels, then activation triggers OnEnable, which uses the owned count to show the pet either
 * as owned or as a silhouette with an egg offer. The private button methods raise the matching
 * events with the stored pet, and Hide destroys the model that Show created.
 */
using System;
using System.Collections;
using UnityEngine;

public class PetInfoUIController : MonoBehaviour
{
    [SerializeField] private GameObject _itemAnchor;
    [SerializeField] private UILabel _itemNameLabel;
    [SerializeField] private UILabel _itemDescriptionLabel;
    [SerializeField] private UILabel _eggPriceLabel;
    [SerializeField] private UISprite _colorBG;

    [SerializeField] private GameObject _buyEggGroup;

    [SerializeField] private GameObject _buttonsGroup;
    [SerializeField] private UILabel _sellPetPrizeLabel;
    [SerializeField] private UIImageButton _buttonEquip;
    [SerializeField] private UIImageButton _buttonEquipped;
    [SerializeField] private UIImageButton _buttonSell;
    [SerializeField] private UIImageButton _buttonEvolve;

    public Action<PetData> EventEquip;
    public Action<PetData> EventEvolve;
    public Action<PetData> EventSell;
    public Action EventBuyEgg;

    private GameObject _model;
    private PetData _petData;
    private bool _inUse;

    #region Util

    public void Show(PetData petData, StoreItemData egg, bool inUse = false)
	{
        _petData = petData;
        _inUse = inUse;

        _model = (GameObject)Instantiate(_petData.PetUIPrefab);
        _model.transform.parent = _itemAnchor.transform;
        _model.transform.localPosition = Vector3.zero;

		_itemNameLabel.text = _petData.Name;
		_itemDescriptionLabel.text = _petData.Details;
	    if (_eggPriceLabel != null)
		    _eggPriceLabel.text = egg.GetSoftCurrencyCost(RunnerApp.Instance.PlayerProfile).ToString();
        _colorBG.color = PetManager.Instance.TierColor(_petData.Tier);
        // Evolve is disabled for Legend pets; selling is enabled only when the player has more
        // than one pet in total.
        if (_buttonEvolve != null)
            _buttonEvolve.isEnabled = _petData.Tier != PetData.PetTier.Legend;
        _buttonSell.isEnabled = RunnerApp.Instance.PlayerProfile.GetTotalPetsCount() > 1;


        gameObject.SetActive(true);
	}

    private IEnumerator PlaySoundDelay(SFXData sound, float pitch, float delay)
    {
        yield return new WaitForSeconds(delay);
        SoundManager.Instance.PlaySoundEffect(sound, pitch);
    }

    void OnEnable()
    {
        // A pet in use does not count as spare. Owning 1 copy with inUse true gives 0, so the
        // buy-egg group appears instead of the buttons, the model turns black with its animator
        // off, and no sound plays. Owning 2 gives 1 and shows the buttons.
        int count = RunnerApp.Instance.PlayerProfile.PetCount(_petData) - (_inUse ? 1 : 0);
        _buttonsGroup.SetActive(count > 0);
        _buyEggGroup.SetActive(count <= 0);

        if (RunnerApp.Instance.PlayerProfile.IsPetEquipped(_petData))
        {
            if (_buttonEquip != null)
                _buttonEquip.gameObject.SetActive(false);
            if (_buttonEquipped != null)
                _buttonEquipped.gameObject.SetActive(true);
        }
        else
        {
            if (_buttonEquip != null)
                _buttonEquip.gameObject.SetActive(true);
            if (_buttonEquipped != null)
                _buttonEquipped.gameObject.SetActive(false);
        }

        // Renderer.material gives each renderer its own material instance, so this tint does not
        // change the prefab's shared material.
        var renderers = _model.GetComponentsInChildren<Renderer>();
        foreach (var r in renderers)
        {
            r.material.SetColor("_Color", count > 0 ? new Color(1f, 1f, 1f) : new Color(0f, 0f, 0f));
        }
        _model.GetComponentInChildren<Animator>().enabled = count > 0;

        // The pet's own sound plays at its pitch 0.2 seconds after enabling.
        if (count > 0)
            StartCoroutine(PlaySoundDelay(_petData.Sound, _petData.SoundPitch, 0.2f));
    }

    public void SetSellPetPrize(int value)
    {
        if (_sellPetPrizeLabel != null)
            _sellPetPrizeLabel.text = value.ToString();
    }

    public void Hide()
    {
        gameObject.SetActive(false);
        Destroy(_model);
    }

    private void Equip()
    {
        if (EventEquip != null)
            EventEquip(_petData);
    }

    private void Evolve()
    {
        if (EventEvolve != null)
            EventEvolve(_petData);
    }

    private void Sell()
    {
        if (EventSell != null)
            EventSell(_petData);
        // Re-checked after the sell handler, so the button disables once only one pet remains.
        _buttonSell.isEnabled = RunnerApp.Instance.PlayerProfile.GetTotalPetsCount() > 1;
    }

    private void BuyEgg()
    {
        // Hides first, which destroys the model, and only then raises the egg-purchase event.
        Hide();

        if (EventBuyEgg != null)
            EventBuyEgg();
    }

    #endregion
}
