// Stands in for the app events (purchase value) analytics service: each event goes to the log through Logger.
using System.Collections.Generic;

public static class CommonAppEvents
{
    public static void PurchaseItemWithValue(string item, float value, string currencyCode)
    {
        Logger.LogEvent("PurchaseItemWithValue", new Dictionary<string, object> { { "item", item }, { "value", value }, { "currency", currencyCode } });
    }
}
