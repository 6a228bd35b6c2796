/// <summary>
/// Store items that a profile can own, have equipped, and equip.
/// </summary>
public interface IEquipableStoreItem
{
    bool Owned(PlayerProfile profile);
    bool Equipped(PlayerProfile profile);
    void Equip(PlayerProfile profile);
}
