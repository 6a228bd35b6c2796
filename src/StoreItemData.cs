/*
 * Abstract base for store item assets. It holds designer-set fields for title, description, icon,
 * preview, costs, friend requirement, visibility and an in-app purchase id. Its virtual getters
 * take the player profile so that subclasses can compute values for each player. Apply grants the
 * item to a profile, and its result tells whether the grant happened.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public abstract class StoreItemData : ScriptableObject
{
	#region Members

	[SerializeField]
	private string _title;
	
	[SerializeField]
	private string _description;

	[SerializeField]
	private string _category;
	
	[SerializeField]
	private UISprite _icon;
	
	[SerializeField]
	private GameObject _previewModel;
	
	[SerializeField]
	private bool _preview;
	
	[SerializeField]
	private int _softCurrencyCost;
	
	[SerializeField]
	private int _friendsNeeded;
	
	[SerializeField]
	private IapId _iapId;
	
	[SerializeField]
	private bool _visible = true;
	#endregion
	
	#region Classes

	[Serializable]
	public class IapId
	{
		[Serializable]
		private class PlatformId
		{
			[SerializeField]
			private RuntimePlatform _platform;
			
			[SerializeField]
			private string _id;

			public string Id
			{
				get { return _id; }
			}
			
			public RuntimePlatform Platform
			{
				get { return _platform; }
			}
		}

		[SerializeField]
		private string _defaultId;
		
		[SerializeField]
		private List<PlatformId> _platformIds;

		public string this[RuntimePlatform platform]
		{
			get
			{
				// Takes the first entry listed for the platform.
				PlatformId platformId = _platformIds.Find(pid => pid.Platform == platform);
				if (platformId != null)
				{
					return platformId.Id;
				}
				return _defaultId;
			}
		}
		
		/// <summary>
		/// Lets an IapId be used as a string, resolved for the platform running now.
		/// </summary>
		public static implicit operator string(IapId id)
		{
			return id[Application.platform];
		}
	}
	#endregion
	
	#region Properties
	
	public UISprite Icon
	{
		get { return _icon; }
	}
	
	public IapId IapIdentification
	{
		get { return _iapId; }
	}

	public bool IsIap
	{
		// Goes through the implicit string operator, so an item counts as an IAP when the id for
		// the current platform, or the default id, is non-empty.
		get { return !string.IsNullOrEmpty(_iapId); }
	}
	
	public bool NeedFriends
	{
		get { return _friendsNeeded > 0; }
	}
	
	public string Category
	{
		get { return _category; }
	}
	
	public bool Preview
	{
		get { return _preview; }
	}
   
    #endregion

	#region Methods
	
	public virtual string GetTitle(PlayerProfile profile)
	{
		return _title;
	}
	
	public virtual string GetDescription(PlayerProfile profile)
	{
		return _description;
	}
	
	public virtual int GetSoftCurrencyCost(PlayerProfile profile)
	{
		return _softCurrencyCost;
	}
	
	public virtual int GetFriendsNeeded(PlayerProfile profile)
	{
		return _friendsNeeded;
	}
	
	public virtual bool GetVisible(PlayerProfile profile)
	{
		return _visible;
	}
	
	public virtual GameObject GetPreviewModel(PlayerProfile profile)
	{
		return _previewModel;
	}

	public abstract bool Apply(PlayerProfile profile);
	
	#endregion
}
