// Stand-in for the Google Play billing plugin's SKU details: plain data, made only by tests.
public class GoogleSkuInfo
{
	public string productId;
	public string title;
	public string description;
	public string price;
	public string priceCurrencyCode;

	public override string ToString( )
	{
		return "<GoogleSkuInfo> productId: " + productId + ", price: " + price;
	}
}
