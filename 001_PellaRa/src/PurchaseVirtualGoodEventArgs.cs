/*
 * Event data for a virtual-good purchase, holding the status, the receipt and whether the purchase
 * completed. The constructor stores each value as given.
 */
namespace PellaRa
{
	public class PurchaseVirtualGoodEventArgs : StoreEventArgs
	{
		public Purchase purchaseReceipt;
		public PurchaseResult purchaseResult;
		
		public PurchaseVirtualGoodEventArgs( Purchase receipt, IgpStatus status, PurchaseResult result ) : base( status )
		{
			purchaseReceipt = receipt;
			purchaseResult = result;
		}
	}
}
