/*
 * Holds one store category as serialized settings with read-only access: its name, flags for a
 * list preview, for hiding the name and for a single description field, and the item assets it
 * contains.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

[Serializable]
public class StoreCategory
{
	#region Members

	[SerializeField]
	private string _name;
	
	[SerializeField]
	private bool _listPreview;
	
	[SerializeField]
	private bool _hideCategoryName;
	
	[SerializeField]
	private bool _singleDescriptionField;
	
	[SerializeField]
	private List<StoreItemData> _items;
	
	#endregion

	#region Properties

	public string Name
	{
		get { return _name; }
	}
	
	public bool ListPreview
	{
		get { return _listPreview; }
	}
	
	public bool HideCategoryName
	{
		get { return _hideCategoryName; }
	}
	
	public bool SingleDescriptionField
	{
		get { return _singleDescriptionField; }
	}

	public List<StoreItemData> Items
	{
		get { return _items; }
	}
	
	#endregion
}
