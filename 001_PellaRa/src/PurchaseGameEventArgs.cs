/*
 * Event data pairing a store status with the completion result of a game purchase.
 */
namespace PellaRa
{
	public class PurchaseGameEventArgs : StoreEventArgs
	{
		public PurchaseResult purchaseResult;
		
		public PurchaseGameEventArgs( IgpStatus status, PurchaseResult result ) : base( status )
		{
			purchaseResult = result;
		}
	}
}
