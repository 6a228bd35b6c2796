/// <summary>
/// Store items that a profile holds in a countable quantity.
/// </summary>
public interface IQuantityStoreItem
{
    int GetQuantity(PlayerProfile profile);
}
