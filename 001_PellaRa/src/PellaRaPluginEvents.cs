using System;
using System.Collections.Generic;

namespace PellaRa
{
    /// GetVirtualGoodsEventArgs
    ///
    /// Data structure that holds Virtual Goods Response. Property
    /// 'products' is null if status isn't Success
    public class GetVirtualGoodsEventArgs : StoreEventArgs
    {
        /// <summary>
        /// Set to null by GetData whenever the native side reports zero items, including on a
        /// Success status.
        /// </summary>
        public List<Product> products;

        public GetVirtualGoodsEventArgs(List<Product> input, IgpStatus status) : base(status)
        {
            products = input;
        }
    }

    /// GetNotificationsEventArgs
    ///
    /// Data structure that holds Notification Response. Property
    /// 'notifications' is null if status isn't Success
    public class GetNotificationsEventArgs : StoreEventArgs
    {
        /// <summary>
        /// Null whenever the reported count is zero, whatever the status.
        /// </summary>
        public List<Notification> notifications;

        public GetNotificationsEventArgs(List<Notification> input, IgpStatus status) : base(status)
        {
            notifications = input;
        }
    }
    
    /// RestorePurchasesEventArgs
    ///
    /// Data structure that holds Restore Purchases Response. Property
    /// 'purchase' holds default values if status isn't Success
    public class RestorePurchasesEventArgs : StoreEventArgs
    {
        /// <summary>
        /// A value type, so on failure it holds its default field values rather than null.
        /// </summary>
        public Purchase purchase;

        public RestorePurchasesEventArgs(Purchase input, IgpStatus status) : base(status)
        {
            purchase = input;
        }
    }

    /// PurchaseGameEventArgs
    ///
    /// Data structure that holds Purchase Game Response.
    public class PurchaseGameEventArgs : StoreEventArgs
    {
        public PurchaseResult purchaseResult;

        public PurchaseGameEventArgs(IgpStatus status, PurchaseResult iResult) : base(status)
        {
            purchaseResult = iResult;
        }
    }

    /// PurchaseVirtualGoodEventArgs
    ///
    /// Data structure that holds Purchase Virtual Good Response.
    public class PurchaseVirtualGoodEventArgs : StoreEventArgs
    {
        /// <summary>
        /// Read from native memory only on Success. On other statuses it holds default values while
        /// purchaseResult still carries the native result.
        /// </summary>
        public Purchase purchase;
        public PurchaseResult purchaseResult;

        public PurchaseVirtualGoodEventArgs(Purchase purchaseInfo, IgpStatus status, PurchaseResult iResult) : base(status)
        {
            purchase = purchaseInfo;
            purchaseResult = iResult;
        }
    }

    /// VerifyReceiptEventArgs
    ///
    /// Data structure that holds Verify Receipt Response.
    public class VerifyReceiptEventArgs : StoreEventArgs
    {
        /// <summary>
        /// Null when the native side reports no receipts.
        /// </summary>
        public List<ReceiptInfo> receipts;

        public VerifyReceiptEventArgs(List<ReceiptInfo> input, IgpStatus status) : base(status)
        {
            receipts = input;
        }
    }

    //EventArgs for starting to show the window.
    public class StartShowingWindowEventArgs : StoreEventArgs
    {
        /// <summary>
        /// Always carries Success, since it has no status parameter to pass on.
        /// </summary>
        public StartShowingWindowEventArgs() : base(IgpStatus.Success)
        {

        }
    }
}
