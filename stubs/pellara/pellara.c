/*
 * Stand-in for the native storefront library "pellara" that 001_PellaRa/src/PellaRaPlugin.cs
 * calls through DllImport. There is no storefront here: it keeps the callbacks registered with
 * it and answers every request through them at once, unpaid. Nothing is ever sold, owned,
 * restored or verified.
 */
#include <stddef.h>

/* Enum values as in IgpStatus.cs, PurchaseResult.cs. */
enum { IGP_SUCCESS = 0, IGP_FAILURE = 1 };
enum { PURCHASE_COMPLETED = 0, PURCHASE_NOT_COMPLETED = 1 };

/* Struct layouts as marshalled by Product.cs, Purchase.cs, ReceiptInfo.cs, Notification.cs. */
typedef struct { const char *title; int type; const char *sku; const char *shortDescription;
	double price; const char *currencyCode; const char *formattedPrice; } Product;
typedef struct { const char *receiptData; } Purchase;
typedef struct { int orderId; const char *sku; unsigned int transactionDate; } ReceiptInfo;
typedef struct { int type; const char *payload; unsigned int date; } Notification;

typedef void (*CollectionCallback)(int status, const void *items, unsigned int count);
typedef void (*PurchaseGameCallback)(int status, int result);
typedef void (*PurchaseVirtualGoodCallback)(int status, int result, const Purchase *purchase);
typedef void (*RestorePurchaseCallback)(int status, const Purchase *purchase);
typedef void (*StartShowingWindowCallback)(unsigned int width, unsigned int height);
typedef void (*StopShowingWindowCallback)(void);

static CollectionCallback s_virtualGoods, s_notifications, s_verifyReceipt;
static PurchaseVirtualGoodCallback s_purchaseVirtualGood;
static RestorePurchaseCallback s_restorePurchases;

void IGP_RegisterGetVirtualGoodsCallback(CollectionCallback cb) { s_virtualGoods = cb; }
void IGP_RegisterGetNotificationsCallback(CollectionCallback cb) { s_notifications = cb; }
void IGP_RegisterVerifyReceiptCallback(CollectionCallback cb) { s_verifyReceipt = cb; }
void IGP_RegisterRestorePurchasesCallback(RestorePurchaseCallback cb) { s_restorePurchases = cb; }
void IGP_RegisterPurchaseVirtualGoodCallback(PurchaseVirtualGoodCallback cb) { s_purchaseVirtualGood = cb; }
/* No game purchase and no store window is ever started here, so these are never called. */
void IGP_RegisterPurchaseGameCallback(PurchaseGameCallback cb) { (void)cb; }
void IGP_RegisterStartShowingWindowCallback(StartShowingWindowCallback cb) { (void)cb; }
void IGP_RegisterStopShowingWindowCallback(StopShowingWindowCallback cb) { (void)cb; }

/* Marshalled as a 4-byte BOOL. */
int IGP_Initialize(int sdkType) { (void)sdkType; return 1; }

/* The catalogue and the notification list are empty. */
void IGP_GetVirtualGoods(void) { if (s_virtualGoods) s_virtualGoods(IGP_SUCCESS, NULL, 0); }
void IGP_GetNotifications(void) { if (s_notifications) s_notifications(IGP_SUCCESS, NULL, 0); }

/* Nothing was ever bought, so nothing comes back. */
void IGP_RestorePurchases(int type)
{
	(void)type;
	if (s_restorePurchases) s_restorePurchases(IGP_FAILURE, NULL);
}

void IGP_PurchaseVirtualGood(const char *sku)
{
	(void)sku;
	if (s_purchaseVirtualGood) s_purchaseVirtualGood(IGP_FAILURE, PURCHASE_NOT_COMPLETED, NULL);
}

void IGP_VerifyReceipt(const char *receiptInfo, const char *publicKey)
{
	(void)receiptInfo; (void)publicKey;
	if (s_verifyReceipt) s_verifyReceipt(IGP_FAILURE, NULL, 0);
}

void IGP_Shutdown(void)
{
	s_virtualGoods = s_notifications = s_verifyReceipt = NULL;
	s_purchaseVirtualGood = NULL;
	s_restorePurchases = NULL;
}
