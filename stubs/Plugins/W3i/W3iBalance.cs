// Stand-in for the W3i Android plugin's redeemed balance record: the amount as the SDK's text.
public class W3iBalance
{
	public string amount;
}
