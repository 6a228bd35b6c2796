/*
 * Serialized root of the store content: the list of categories, each holding its items.
 */
using System;
using UnityEngine;
using System.Collections.Generic;

[Serializable]
public class StoreData
{
	#region Members

	[SerializeField]
	private List<StoreCategory> _categories;

	#endregion

	#region Properties

	public List<StoreCategory> Categories
	{
		get { return _categories; }
	}
	
	#endregion
}
