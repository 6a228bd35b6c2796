/*
 * Renders one entry of a pet list. Setup keeps a preview model under the anchor, tints it white
 * when a spare copy is owned and black otherwise, and runs its animator only for an equipped pet
 * with a spare copy. Presses and clicks raise ScrollStartedEvent and PetDetailEvent, and Refresh
 * reapplies Setup with the stored pet and in-use flag.
 */
using System;
using UnityEngine;

public class PetListItem : MonoBehaviour
{
	[SerializeField] private Transform _previewAnchor;
	[SerializeField] private UILabel _itemTitle;
	[SerializeField] private GameObject _itemCountGroup;
	[SerializeField] private UILabel _itemCount;
	[SerializeField] private PetTierIconUIController _tierInfo;

	public Action ScrollStartedEvent;
	public Action<PetData> PetDetailEvent;

	private GameObject _model;
	private PetData _petData;
	private bool _inUse;

    #region Setup

	/// <summary>
	/// Reuses the in-use flag from the previous Setup; before any Setup it is false.
	/// </summary>
	public void Setup(PetData petData)
	{
		Setup(petData, _inUse);
	}

    public void Setup(PetData petData, bool inUse)
	{
		_petData = petData;
		_inUse = inUse;

		_itemTitle.text = petData.Name;
		_itemCountGroup.SetActive(false);

		SetPreviewModel(petData.PetPreviewPrefab);
		// The copy in use is subtracted, so one owned copy that is in use gives 0 and a black
		// preview.
		int count = RunnerApp.Instance.PlayerProfile.PetCount(_petData) - (_inUse ? 1 : 0);
		_model.GetComponentInChildren<Animator>().enabled = RunnerApp.Instance.PlayerProfile.IsPetEquipped(_petData) && count > 0;

		_tierInfo.Setup(_petData.Tier);
		_itemCountGroup.SetActive(false);
        var renderers = _model.GetComponentsInChildren<Renderer>();
        foreach (var r in renderers)
        {
            r.material.SetColor("_Color", count > 0 ? new Color(1f, 1f, 1f) : new Color(0f, 0f, 0f));
        }
	}

	#endregion

	#region Util

	private void ItemPressed()
	{
		if (ScrollStartedEvent != null)
			ScrollStartedEvent();
	}

	private void ItemClick()
	{
		if (PetDetailEvent != null)
			PetDetailEvent(_petData);
	}

	public PetData Refresh()
	{
		Setup(_petData);

		return _petData;
	}

	/// <summary>
	/// Unity names a clone after its prefab plus "(Clone)", so when the stripped name matches, the
	/// current model is kept rather than recreated. A null prefab leaves the old model in place.
	/// </summary>
	private void SetPreviewModel(GameObject model)
	{
		if (model != null)
		{
			if (_model == null)
			{
				_model = Instantiate(model) as GameObject;
				_model.transform.parent = _previewAnchor;
				_model.transform.localPosition = Vector3.zero;
				_model.transform.localRotation = Quaternion.identity;
			}
			else if (model.name != _model.name.Replace("(Clone)", string.Empty))
			{
				Destroy(_model);
				_model = Instantiate(model) as GameObject;
				_model.transform.parent = _previewAnchor;
				_model.transform.localPosition = Vector3.zero;
				_model.transform.localRotation = Quaternion.identity;
			}
		}
	}

	#endregion
}
