/*
 * Contract for store operations: initializing, fetching notifications and goods, restoring
 * purchases, verifying receipts, and buying by SKU.
 */
namespace PellaRa {
public interface IPellaRa
{
	 bool Initialize();
	 void GetNotifications();
	 void GetVirtualGoods();
	 void RestorePurchases( VirtualGoodType type );
	 void VerifyReceipt( string receiptInfo, string publicKey );
	 void PurchaseVirtualGood( string productSku );
}

}
