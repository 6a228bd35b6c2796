/// <summary>
/// Store items that have an upgrade level for each profile.
/// </summary>
public interface IUpgradableStoreItem
{
    int GetUpgradeLevel(PlayerProfile profile);
}
