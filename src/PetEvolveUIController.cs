/*
 * Shows a confirmation for evolving one pet by consuming another. Show spawns UI models of both
 * pets under their anchors, fills the labels with both names, the soft-currency cost from the
 * evolve store item and the target's tier colour, then activates the object. Confirming only
 * raises EventConfirmBuyEvolve. Hide, also reached through EvolveSuccessfull and Back, destroys
 * both models, so each Show creates a fresh pair.
 */
using System;
using UnityEngine;

public class PetEvolveUIController : MonoBehaviour
{
    [SerializeField] private GameObject _itemAnchorFrom;
    [SerializeField] private GameObject _itemAnchorTo;

	[SerializeField] private UILabel _titleLabel;
	[SerializeField] private UILabel _priceLabel;
	[SerializeField] private UILabel _descriptionLabel;
	[SerializeField] private UISprite _colorBG;

    public Action EventConfirmBuyEvolve;

    private PetData _petDataConsume;
    private PetData _petDataSelected;
    private GameObject _modelFrom;
    private GameObject _modelTo;

    #region Util

    public void Show(PetData petDataConsume, PetData petDataSelected, StoreItemData storeItemEvolve)
    {
        _petDataConsume = petDataConsume;
        _petDataSelected = petDataSelected;
        _modelFrom = (GameObject) Instantiate(_petDataConsume.PetUIPrefab);
        _modelFrom.transform.parent = _itemAnchorFrom.transform;
        _modelFrom.transform.localPosition = Vector3.zero;
        _modelTo = (GameObject)Instantiate(_petDataSelected.PetUIPrefab);
        _modelTo.transform.parent = _itemAnchorTo.transform;
        _modelTo.transform.localPosition = Vector3.zero;

        _titleLabel.text = string.Format("Use [ffdd00]{0}[-] to\nevolve [ffdd00]{1}[-]", _petDataConsume.Name, _petDataSelected.Name);
        _descriptionLabel.text = string.Format("[ffdd00]{0}[-] will be consumed", _petDataConsume.Name);
        _priceLabel.text = storeItemEvolve.GetSoftCurrencyCost(RunnerApp.Instance.PlayerProfile).ToString();
        _colorBG.color = PetManager.Instance.TierColor(_petDataSelected.Tier);

        gameObject.SetActive(true);
    }

    /// <summary>
    /// Runs when Show activates the object, after both models exist, and turns off their animators.
    /// </summary>
    void OnEnable()
    {
        _modelFrom.GetComponentInChildren<Animator>().enabled = false;
        _modelTo.GetComponentInChildren<Animator>().enabled = false;
    }

    public void Hide()
    {
        gameObject.SetActive(false);

        Destroy(_modelFrom);
        Destroy(_modelTo);
    }

    public void EvolveSuccessfull()
    {
        Hide();
    }

    private void Back()
    {
        Hide();
    }

    private void Evolve()
    {
        if (EventConfirmBuyEvolve != null)
            EventConfirmBuyEvolve();
    }

    #endregion
}
