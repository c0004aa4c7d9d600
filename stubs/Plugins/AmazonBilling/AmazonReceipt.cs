// Stand-in for the Amazon in-app purchasing plugin's receipt: plain data, made only by tests.
public class AmazonReceipt
{
	public string sku;

	public override string ToString( )
	{
		return "<AmazonReceipt> sku: " + sku;
	}
}
