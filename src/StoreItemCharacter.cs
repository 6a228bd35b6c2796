/*
 * A store item that unlocks a character. Buying it marks the character owned and equipped, and the
 * equip methods let an owned character be selected again.
 */
using UnityEngine;

public class StoreItemCharacter : StoreItemData, IEquipableStoreItem
{
	#region Members

	[SerializeField]
	private CharacterData _character;
	
	#endregion

	#region Properties

	public CharacterData Character
	{
		get { return _character; }
	}
	
	#endregion

	#region Methods

	public override bool Apply(PlayerProfile profile)
	{
		// Returns false with no changes when the character is already owned, so a repeat purchase
		// grants nothing.
		if (profile.IsCharacterOwned(_character))
		{
			return false;
		}
		
		profile.SetCharacterOwned(_character, true);
		profile.SetCharacterEquipped(_character, true);
		
		// This ability also sets the profile's double coins flag, the same flag
		// StoreItemDoubleCoins sets.
		if (_character.Ability == CharacterData.CharacterAbility.FasterDoubleCoinsDoubleJump)
		{
			profile.DoubleCoins = true;
		}
		return true;
	}
	
	public override GameObject GetPreviewModel(PlayerProfile profile)
	{
		return Character.CharacterPreviewPrefab;
	}
	
	#endregion
	
	#region IEquipableStoreItem implementation
	public void Equip (PlayerProfile profile)
	{
		profile.SetCharacterEquipped(_character, true);
	}

	public bool Owned (PlayerProfile profile)
	{
		return profile.IsCharacterOwned(_character);
	}

	public bool Equipped (PlayerProfile profile)
	{
		return profile.IsCharacterEquipped(_character);
	}
	
	#endregion
}
