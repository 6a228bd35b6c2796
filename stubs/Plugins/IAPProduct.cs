// Stands in for the billing plugin's product data.
public class IAPProduct
{
    public string productId;
    public string title;
    public string price;
    public string description;
}
