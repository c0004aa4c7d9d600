/*
 * Event data holding the status and the receipt returned when purchases are restored.
 */
namespace PellaRa
{
	public class RestorePurchasesEventArgs : StoreEventArgs
	{
		public Purchase restoreReceipt;
		
		public RestorePurchasesEventArgs( Purchase input, IgpStatus status ) : base( status )
		{
			restoreReceipt = input;
		}
	}
}
