/// <summary>
/// A product of the billing store, as the store reports it.
/// </summary>
public class StoreProduct
{
	public string id;
	public string localizedTitle;
	public string formattedPrice;
	public string currency;
	public decimal price;
}
