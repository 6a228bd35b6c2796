/*
 * Labels a store list category header with a localized name and raises ScrollStartedEvent when the
 * header is pressed.
 */
using UnityEngine;

public class StoreListCategory : MonoBehaviour {

	[SerializeField] private UILabel _name;

	public System.Action ScrollStartedEvent;

	public void Setup(string categoryName)
	{
		_name.text = Localization.Localize(categoryName);
	}

	private void ItemPressed()
	{
		if (ScrollStartedEvent != null)
		{
			ScrollStartedEvent();
		}
	}

}
