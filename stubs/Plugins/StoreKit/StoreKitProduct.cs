// Stand-in for the store plugins' product record: plain data that the game's store code fills and reads.
public class StoreKitProduct
{
	public string productIdentifier;
	public string title;
	public string description;
	public string price;
	public string formattedPrice;
	public string currencySymbol;
	public string currencyCode;
}
