/*
 * Shows one pet in a store list. Setup writes the name and description, swaps the 3D preview under
 * the anchor while the anchor's animation is stopped and rewound, then plays it again and sets the
 * tier icon. Presses raise ScrollStartedEvent and clicks raise MorePetsEvent.
 */
using UnityEngine;
using System;

public class StoreListItemPet : MonoBehaviour
{
	#region Inspector Variables
	[SerializeField] Transform 			_previewAnchor;
	
	[SerializeField] UILabel 			_itemTitle;
	[SerializeField] UILabel 			_itemDescription;
	[SerializeField] PetTierIconUIController _tierIcon;
	#endregion
	/// <summary>
	/// Called when the user attempts to scroll this item.
	/// </summary>
	public Action ScrollStartedEvent;
	
	/// <summary>
	/// Called when the user wants to see more pets
	/// </summary>
	public Action MorePetsEvent;

	GameObject _model;
	
	public void Setup(PetData petData)
	{
		_itemTitle.text = petData.Name;
		_itemDescription.text = petData.Description;

		// Stopping and rewinding before the swap makes the replay start from the beginning for the
		// new model.
		_previewAnchor.animation.Stop();
		_previewAnchor.animation.Rewind();
		
		SetPreviewModel(petData.PetPreviewPrefab);

		_previewAnchor.animation.Play();
		
		_tierIcon.Setup(petData.Tier);
	}

	void ItemPressed()
	{
		if (ScrollStartedEvent != null)
		{
			ScrollStartedEvent();
		}
	}

	void ItemClick() {
		if (MorePetsEvent != null) {
			MorePetsEvent();
		}
	}

	void SetPreviewModel(GameObject model)
	{
		if (model != null)
		{
			if (_model == null)
			{
				_model = Instantiate(model) as GameObject;
				_model.transform.parent = _previewAnchor;
				_model.transform.localPosition = Vector3.zero;
				// The rotation is reset so the model faces the anchor's direction.
				_model.transform.localRotation = Quaternion.identity;
			}
			else if (model.name != _model.name)
			{
				Destroy(_model);
				_model = Instantiate(model) as GameObject;
				_model.transform.parent = _previewAnchor;
				_model.transform.localPosition = Vector3.zero;
				_model.transform.localRotation = Quaternion.identity;
			}
		}
		else if (_model != null)
		{
			Destroy(_model);
		}
	}
}
