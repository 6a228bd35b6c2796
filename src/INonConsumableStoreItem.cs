/// <summary>
/// Store items that a given profile either owns or does not own.
/// </summary>
public interface INonConsumableStoreItem
{
    bool Owned(PlayerProfile profile);
}
