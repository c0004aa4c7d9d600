// Stand-in for the Google Play billing plugin's purchase record: plain data, made only by tests.
public class GooglePurchase
{
	public enum GooglePurchaseState
	{
		Purchased,
		Canceled,
		Refunded
	}

	public string productId;
	public string packageName;
	public string originalJson;
	public string signature;
	public GooglePurchaseState purchaseState;

	public override string ToString( )
	{
		return "<GooglePurchase> productId: " + productId + ", purchaseState: " + purchaseState;
	}
}
