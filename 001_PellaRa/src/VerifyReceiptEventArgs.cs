/*
 * Event data holding the status and the list of receipt records produced by receipt verification.
 */
using System.Collections.Generic;

namespace PellaRa
{
	public class VerifyReceiptEventArgs : StoreEventArgs
	{
		public List<ReceiptInfo> purchaseReceipts;
		
		public VerifyReceiptEventArgs( List<ReceiptInfo> input, IgpStatus status ) : base( status )
		{
			purchaseReceipts = input;
		}
	}
}
