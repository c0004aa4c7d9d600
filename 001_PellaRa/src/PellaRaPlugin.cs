using System;
using System.Runtime.InteropServices;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace PellaRa
{
    /// <summary>
    /// Singleton bridge between the native storefront library and the game. Native callbacks only
    /// enqueue responses; the game sees them when PellaRaPluginCoroutine drains the queue once per
    /// frame, so no subscriber runs on the native thread.
    /// </summary>
    public class PellaRaPlugin : IDisposable, IPellaRa
    {
        #region DELEGATES
        /// <summary>
        /// When the native side reports zero items, GetData returns null rather than an empty list.
        /// </summary>
        private delegate void PellaRaCollectionDelegate(IgpStatus status, IntPtr pointer, uint count);
        private delegate void PellaRaPurchaseGameDelegate(IgpStatus status, PurchaseResult igpPurchaseResult);
        private delegate void PellaRaPurchaseVirtualGoodDelegate(IgpStatus status, PurchaseResult igpPurchaseResult, IntPtr pointer);
        private delegate void PellaRaRestorePurchaseDelegate(IgpStatus status, IntPtr pointer);
        private delegate void PellaRaStartShowingWindowDelegate(uint textureWidth, uint textureHeight);
        private delegate void PellaRaStopShowingWindowDelegate();

        /// Event delegate for when Virtual Goods Response is received from the SDK.
        public delegate void GetVirtualGoodsEventDelegate(object sender, GetVirtualGoodsEventArgs eventArgs);

        /// Event delegate for when Notifications Response is received from the SDK.
        public delegate void GetNotificationsEventDelegate(object sender, GetNotificationsEventArgs eventArgs);

        /// Event delegate for when Restore Purchases Response is received from the SDK.
        public delegate void RestorePurchasesEventDelegate(object sender, RestorePurchasesEventArgs eventArgs);

        /// Event delegate for when Purchase Game Response is received from the SDK.
        public delegate void PurchaseGameEventDelegate(object sender, PurchaseGameEventArgs eventArgs);

        /// Event delegate for when Purchase Virtual Good Response is received from the SDK.
        public delegate void PurchaseVirtualGoodEventDelegate(object sender, PurchaseVirtualGoodEventArgs eventArgs);

        /// Event delegate for when Verify Receipt Response is received from the SDK.
        public delegate void VerifyReceiptEventDelegate(object sender, VerifyReceiptEventArgs eventArgs);

        /// Delegate for starting to show the window.
        public delegate void StartShowingWindowEventDelegate(object sender, StartShowingWindowEventArgs eventArgs);

        /// Delegate for stopping to show the window.
        public delegate void StopShowingWindowEventDelegate(object sender, EventArgs eventArgs);
        #endregion /* DELEGATES */

        #region CALLBACK_HANDLERS
        /// Unmanaged Callback - Get Virtual Goods Event
        
        private PellaRaCollectionDelegate getVirtualGoodsDelegate = null;
        /// <summary>
        /// These delegate fields keep the managed delegates reachable for as long as the instance
        /// lives. Without them the garbage collector could reclaim a delegate whose function
        /// pointer the native library still holds and calls later.
        /// </summary>
        private PellaRaCollectionDelegate getNotificationsDelegate = null;
        
        /// Unmanaged Callback - Restore Purchases Event
        private PellaRaRestorePurchaseDelegate restorePurchasesDelegate = null;
        
        /// Unmanaged Callback - Purchase Game Event
        private PellaRaPurchaseGameDelegate purchaseGameDelegate = null;
        
        /// Unmanaged Callback - Purchase Virtual Good Event
        private PellaRaPurchaseVirtualGoodDelegate purchaseVirtualGoodDelegate = null;
        
        /// Unmanaged Callback - Verify Receipt
        private PellaRaCollectionDelegate verifyReceiptDelegate = null;
        
        /// <summary>
        /// The window callbacks run on the plugin thread and only record a texture state; all GL
        /// work happens later in the coroutine.
        /// </summary>
        private PellaRaStartShowingWindowDelegate startShowingWindowDelegate = null;
        private PellaRaStopShowingWindowDelegate stopShowingWindowDelegate = null;
        #endregion /* CALLBACK_HANDLERS */

        #region NATIVE_METHODS
        /// C# Wrapper - Set Get Virtual Goods Callback
        [DllImport("pellara", CallingConvention = CallingConvention.Cdecl)]
        private static extern void IGP_RegisterGetVirtualGoodsCallback(PellaRaCollectionDelegate virtualGoodsCallback);

        /// C# Wrapper - Set Get Notifications Callback
        [DllImport("pellara", CallingConvention = CallingConvention.Cdecl)]
        private static extern void IGP_RegisterGetNotificationsCallback(PellaRaCollectionDelegate getNotificationsCallback);
            
        /// C# Wrapper - Set Verify Receipt Callback
        [DllImport("pellara", CallingConvention = CallingConvention.Cdecl)]
        private static extern void IGP_RegisterVerifyReceiptCallback(PellaRaCollectionDelegate verifyReceiptCallback);

        /// C# Wrapper - Set Restore Purchases Callback
        [DllImport("pellara", CallingConvention = CallingConvention.Cdecl)]
        private static extern void IGP_RegisterRestorePurchasesCallback(PellaRaRestorePurchaseDelegate restorePurchaseCallback);

        /// C# Wrapper - Set Purchase Game Callback
        [DllImport("pellara", CallingConvention = CallingConvention.Cdecl)]
        private static extern void IGP_RegisterPurchaseGameCallback(PellaRaPurchaseGameDelegate purchaseGameCallback);

        /// C# Wrapper - Set Purchase Virtual Good Callback
        [DllImport("pellara", CallingConvention = CallingConvention.Cdecl)]
        private static extern void IGP_RegisterPurchaseVirtualGoodCallback(PellaRaPurchaseVirtualGoodDelegate purchaseVirtualGoodCallback);
        
        /// C# Wrapper - Set Start Showing Window Callback
        [DllImport("pellara", CallingConvention = CallingConvention.Cdecl)]
        private static extern void IGP_RegisterStartShowingWindowCallback(PellaRaStartShowingWindowDelegate startShowingWindowCallback);
        
        /// C# Wrapper - Set Stop Showing Window Callback
        [DllImport("pellara", CallingConvention = CallingConvention.Cdecl)]
        private static extern void IGP_RegisterStopShowingWindowCallback(PellaRaStopShowingWindowDelegate stopShowingWindowCallback);

        /// C# Wrapper - IGP_Initialize
        [DllImport("pellara", CallingConvention = CallingConvention.Cdecl)]
        private static extern bool IGP_Initialize(IgpSdkType type);

        /// C# Wrapper - IGP_GetVirtualGoods
        [DllImport("pellara", CallingConvention = CallingConvention.Cdecl)]
        private static extern void IGP_GetVirtualGoods();
        
        /// C# Wrapper - IGP_GetNotifications
        [DllImport("pellara", CallingConvention = CallingConvention.Cdecl)]
        private static extern void IGP_GetNotifications();
        
        /// C# Wrapper - IGP_RestorePurchases
        [DllImport("pellara", CallingConvention = CallingConvention.Cdecl)]
        private static extern void IGP_RestorePurchases(VirtualGoodType type);

        /// C# Wrapper - IGP_PurchaseVirtualGood
        [DllImport("pellara", CallingConvention = CallingConvention.Cdecl)]
        private static extern void IGP_PurchaseVirtualGood([MarshalAs(UnmanagedType.LPStr)] string productSku);
        
        /// C# Wrapper - IGP_VerifyReceipt
        [DllImport("pellara", CallingConvention = CallingConvention.Cdecl)]
        private static extern void IGP_VerifyReceipt([MarshalAs(UnmanagedType.LPStr)] string receiptInfo, [MarshalAs(UnmanagedType.LPStr)] string publicKey);

        /// C# Wrapper - IGP_Shutdown
        [DllImport("pellara", CallingConvention = CallingConvention.Cdecl)]
        private static extern void IGP_Shutdown();
        #endregion /* NATIVE_METHODS */
        
        /// Lock Object for accessing the current unity native texture state.
        private static readonly object TextureLockObject = new object();
        
        /// Lock Object for accessing coroutine running state.
        private static readonly object CoroutineLockObject = new object();
        
        /// Represents the current native texture states
        enum UnityTextureState
        {
            /// <summary>
            /// Lifecycle order: NotUsing, then RequestCreate (set by the native start callback),
            /// then Drawing (set by the coroutine after it creates the texture), then
            /// RequestDestroy (set by the native stop callback), then back to NotUsing (set by the
            /// coroutine).
            /// </summary>
            NotUsing,
            RequestCreate,
            Drawing,
            RequestDestroy
        };

        /// Handle to the PellaRa Library.
        private static IntPtr libpellaraLibrary = IntPtr.Zero;
        
        /// Handle to the CEF Library.
        private static IntPtr cefLibrary = IntPtr.Zero;

        /// Singleton instance of the plugin.
        private static PellaRaPlugin instance = null;

        /// Lock Object for accessing the singleton instance.
        private static object instanceLock = new object();
        
        /// Flag indicating coroutine is running.
        private bool coroutineRunning = false;
        
        /// Flag to indiciate requestion coroutine stopping.
        private bool requestStopCoroutine = false;
        
        /// <summary>
        /// Read and written through CurrentUnityTextureState, which holds TextureLockObject,
        /// because the native thread and the coroutine both change it.
        /// </summary>
        private UnityTextureState currentUnityTextureState = UnityTextureState.NotUsing;

        /// <summary>
        /// Written on the native thread before the state becomes RequestCreate, and read by the
        /// coroutine only once it sees that state.
        /// </summary>
        private uint _textureWidth = 0;
        private uint _textureHeight = 0;

        static int StartTickCount = Environment.TickCount;

        #region EVENTS
        /// Event occurs when get virtual goods response is handled
        public event GetVirtualGoodsEventDelegate GetVirtualGoodsEventHandler = delegate(object sender, GetVirtualGoodsEventArgs eventArgs) {};
        
        /// Event occurs when notifications response is handled
        public event GetNotificationsEventDelegate GetNotificationsEventHandler = delegate(object sender, GetNotificationsEventArgs eventArgs) {};
        
        /// Event occurs when restore purchases response is handled
        public event RestorePurchasesEventDelegate RestorePurchasesEventHandler = delegate(object sender, RestorePurchasesEventArgs eventArgs) {};
        
        /// Handler invoked when purchase game response is handled
        private PurchaseGameEventDelegate PurchaseGameEventHandler = delegate(object sender, PurchaseGameEventArgs eventArgs) {};
        
        /// Event occurs when purchase virtual good response is handled
        public event PurchaseVirtualGoodEventDelegate PurchaseVirtualGoodEventHandler = delegate(object sender, PurchaseVirtualGoodEventArgs eventArgs) {};
        
        /// Event occurs when verify receipt response is handled
        public event VerifyReceiptEventDelegate VerifyReceiptEventHandler = delegate(object sender, VerifyReceiptEventArgs eventArgs) {};

        /// Handler for when Opera requests to start showing a window.
        private StartShowingWindowEventDelegate StartShowingWindowEventHandler = delegate(object sender, StartShowingWindowEventArgs eventArgs) {};
        
        /// Handler for when Opera requests to stop showing a window.
        private StopShowingWindowEventDelegate StopShowingWindowEventHandler = delegate(object sender, EventArgs eventArgs) {};
        
        /// Event handler for OnVirtualGoodsResponse
        private void OnVirtualGoodsResponse(object sender, StoreEventArgs storeEventArgs)
        {
            // UpCast turns the queued base args into the concrete type that subscribers expect.
            // The event starts with an empty delegate, so it is never null and needs no null
            // check.
            GetVirtualGoodsEventHandler(this, storeEventArgs.UpCast<GetVirtualGoodsEventArgs>());
        }

        /// Event handler for OnGetNotificationsResponse
        private void OnGetNotificationsResponse(object sender, StoreEventArgs storeEventArgs)
        {
            GetNotificationsEventHandler(this, storeEventArgs.UpCast<GetNotificationsEventArgs>());
        }

        /// Event handler for OnRestorePurchaseResponse
        private void OnRestorePurchaseResponse(object sender, StoreEventArgs storeEventArgs)
        {
            RestorePurchasesEventHandler(this, storeEventArgs.UpCast<RestorePurchasesEventArgs>());
        }

        /// Event handler for OnPurchaseGameResponse
        private void OnPurchaseGameResponse(object sender, StoreEventArgs storeEventArgs)
        {
            PurchaseGameEventHandler(this, storeEventArgs.UpCast<PurchaseGameEventArgs>());
        }

        /// Event handler for OnPurchaseVirtualGoodResponse
        private void OnPurchaseVirtualGoodResponse(object sender, StoreEventArgs storeEventArgs)
        {
            PurchaseVirtualGoodEventHandler(this, storeEventArgs.UpCast<PurchaseVirtualGoodEventArgs>());
        }
        
        /// Event handler for OnVerifyReceiptResponse
        private void OnVerifyReceiptResponse(object sender, StoreEventArgs storeEventArgs)
        {
            VerifyReceiptEventHandler(this, storeEventArgs.UpCast<VerifyReceiptEventArgs>());
        }
        #endregion /* EVENTS */

        /// Gets or sets the singleton for the plugin.
        public static PellaRaPlugin Instance
        {
            get
            {
                // The check before the lock is not repeated inside it. Two threads that both see
                // null can each construct an instance, and each construction registers the native
                // callbacks again.
                if (PellaRaPlugin.instance == null)
                {
                    lock (PellaRaPlugin.instanceLock)
                    {
                        PellaRaPlugin.instance = new PellaRaPlugin();
                    }
                }

                return PellaRaPlugin.instance;
            }

            // The setter ignores its value and only clears the instance. Dispose uses it so that
            // the next Instance read builds a new plugin and registers fresh callbacks.
            private set
            {
                lock (PellaRaPlugin.instanceLock)
                {
                    PellaRaPlugin.instance = null;
                }
            }
        }

        /// Gets or sets the flag indicating if the Plugin Coroutine is running
        public bool CoroutineRunning
        {
            get
            {
                lock (PellaRaPlugin.CoroutineLockObject)
                {
                    return coroutineRunning;
                }
            }

            private set
            {
                lock (PellaRaPlugin.CoroutineLockObject)
                {
                    coroutineRunning = value;
                }
            }
        }

        /// Gets or sets the flag indicating if the plugin should stop the coroutine
        public bool RequestStopCoroutine
        {
            get
            {
                lock (PellaRaPlugin.CoroutineLockObject)
                {
                    return requestStopCoroutine;
                }
            }

            private set
            {
                lock (PellaRaPlugin.CoroutineLockObject)
                {
                    requestStopCoroutine = value;
                }
            }
        }
        
        /// Gets or sets the current Unity/Native texture state
        private UnityTextureState CurrentUnityTextureState
        {
            get
            {
                lock (PellaRaPlugin.TextureLockObject)
                {
                    return currentUnityTextureState;
                }
            }

            set
            {
                lock (PellaRaPlugin.TextureLockObject)
                {
                    currentUnityTextureState = value;
                }
            }
        }

        ~PellaRaPlugin()
        {
            LogMessage ("PellaRaPlugin::~PellaRaPlugin()");
        }
        
        #region IMPLEMENT IDisposable
        public void Dispose()
        {
            LogMessage ("Dispose()");
            // The finalizer never calls Dispose, so IGP_Shutdown runs only on an explicit Dispose.
            this.Dispose(false);
        }

        protected virtual void Dispose(bool calledByRuntime)
        {
            LogMessage ("Dispose({0})", calledByRuntime ? "true" : "false");

            // Shuts the native side down before the singleton is dropped, while the delegates it
            // calls into are still held by this instance.
            IGP_Shutdown();
            PellaRaPlugin.Instance = null;
        }
        #endregion IMPLEMENT IDisposable

        private PellaRaPlugin()
        {
            LogMessage ("PellaRaPlugin::PellaRaPlugin()");

            // Each delegate is stored in a field before it is registered, so the native side never
            // holds a pointer to a delegate that nothing keeps alive.
            this.getVirtualGoodsDelegate = new PellaRaCollectionDelegate(this.GetVirtualGoodsCallback);
            IGP_RegisterGetVirtualGoodsCallback(this.getVirtualGoodsDelegate);

            this.getNotificationsDelegate = new PellaRaCollectionDelegate(this.GetNotificationsCallback);
            IGP_RegisterGetNotificationsCallback(this.getNotificationsDelegate);

            this.restorePurchasesDelegate = new PellaRaRestorePurchaseDelegate(this.RestorePurchasesCallback);
            IGP_RegisterRestorePurchasesCallback(this.restorePurchasesDelegate);

            this.purchaseGameDelegate = new PellaRaPurchaseGameDelegate(this.PurchaseGameCallback);
            IGP_RegisterPurchaseGameCallback(this.purchaseGameDelegate);

            this.purchaseVirtualGoodDelegate = new PellaRaPurchaseVirtualGoodDelegate(this.PurchaseVirtualGoodCallback);
            IGP_RegisterPurchaseVirtualGoodCallback(this.purchaseVirtualGoodDelegate);

            this.verifyReceiptDelegate = new PellaRaCollectionDelegate(this.VerifyReceiptCallback);
            IGP_RegisterVerifyReceiptCallback(this.verifyReceiptDelegate);
            
            this.startShowingWindowDelegate = new PellaRaStartShowingWindowDelegate(this.StartShowingWindowCallback);
            IGP_RegisterStartShowingWindowCallback(this.startShowingWindowDelegate);
            
            this.stopShowingWindowDelegate = new PellaRaStopShowingWindowDelegate(this.StopShowingWindowCallback);
            IGP_RegisterStopShowingWindowCallback(this.stopShowingWindowDelegate);
        }

        /// C# Callback for Get Virtual Goods
        /// @param status - returns the status of the get virtual goods request
        /// @param pointer - returns a Pointer to an unmanaged list of Products
        /// @param count - returns the number of Products returned in list
        private void GetVirtualGoodsCallback(IgpStatus status, IntPtr pointer, uint count)
        {
            //Push the call into the response queue
            GetVirtualGoodsEventArgs args = new GetVirtualGoodsEventArgs(GetData<Product>(pointer, (int) count), status);
            // Runs on the native thread, so the items are copied into managed memory here, before
            // the native buffer can be freed. Only the copy is queued.
            StoreResponse response = new StoreResponse(args, OnVirtualGoodsResponse);
            StoreResponseContainer.EnqueueResponse(response);
        }
        
        /// C# Callback for Get Notifications
        /// @param status - returns the status of the get notifications request
        /// @param pointer - returns a Pointer to an unmanaged list of Notifications
        /// @param count - returns the number of Notifications returned in list
        private void GetNotificationsCallback(IgpStatus status, IntPtr pointer, uint count)
        {
            //Push the call into the response queue
            GetNotificationsEventArgs args = new GetNotificationsEventArgs(GetData<Notification>(pointer, (int) count), status);
            StoreResponse response = new StoreResponse(args, OnGetNotificationsResponse);
            StoreResponseContainer.EnqueueResponse(response);
        }

        /// C# Callback for Restore Purchases
        /// @param status - returns the status of the restore purchases request
        /// @param pointer - returns a Pointer to an unmanaged Purchase
        private void RestorePurchasesCallback(IgpStatus status, IntPtr pointer)
        {
            //Push the call into the response queue
            Purchase purchase = new Purchase();

            // The native pointer is read only on Success. On any other status the args carry a
            // default Purchase.
            if (status == IgpStatus.Success)
            {
                purchase = (Purchase) Marshal.PtrToStructure(pointer, typeof(Purchase));
            }

            RestorePurchasesEventArgs args = new RestorePurchasesEventArgs(purchase, status);
            StoreResponse response = new StoreResponse(args, OnRestorePurchaseResponse);
            StoreResponseContainer.EnqueueResponse(response);
        }

        /// C# Callback for Purchase Game
        /// @param status - returns the status of the purchase game request
        /// @param igpPurchaseResult - returns the purchase result
        private void PurchaseGameCallback(IgpStatus status, PurchaseResult igpPurchaseResult)
        {
            //Push the call into the response queue
            PurchaseGameEventArgs args = new PurchaseGameEventArgs(status, igpPurchaseResult);
            StoreResponse response = new StoreResponse(args, OnPurchaseGameResponse);
            StoreResponseContainer.EnqueueResponse(response);
        }

        /// C# Callback for Purchase Virtual Good
        /// @param status - returns the status of the purchase virtual good request
        /// @param igpPurchaseResult - returns the purchase result
        /// @param pointer - returns a Pointer to an unmanaged Purchase
        private void PurchaseVirtualGoodCallback(IgpStatus status, PurchaseResult igpPurchaseResult, IntPtr pointer)
        {
            //Push the call into the response queue
            Purchase purchase = new Purchase();

            if (status == IgpStatus.Success)
            {
                purchase = (Purchase) Marshal.PtrToStructure(pointer, typeof(Purchase));
            }

            PurchaseVirtualGoodEventArgs args = new PurchaseVirtualGoodEventArgs(purchase, status, igpPurchaseResult);
            StoreResponse response = new StoreResponse(args, OnPurchaseVirtualGoodResponse);
            StoreResponseContainer.EnqueueResponse(response);
        }

        /// C# Callback for Verify Receipt
        /// @param status - returns the status of the verify receipt request
        /// @param pointer - returns a Pointer to an unmanaged list of ReceiptInfos
        /// @param count - returns the number of ReceiptInfos returned in list
        private void VerifyReceiptCallback(IgpStatus status, IntPtr pointer, uint count)
        {
            //Push the call into the response queue
            VerifyReceiptEventArgs args = new VerifyReceiptEventArgs(GetData<ReceiptInfo>(pointer, (int) count), status);
            StoreResponse response = new StoreResponse(args, OnVerifyReceiptResponse);
            StoreResponseContainer.EnqueueResponse(response);
        }
        
        /// Initializes the plugin for Pellara
        /// @return - returns true on success and false if initialization was unsuccessful
        public bool Initialize()
        {
            LogMessage ("Initialize()");
            
            // Only the Windows editor is refused, and no native initialisation happens there.
            // Other editor platforms still call IGP_Initialize.
            if(Application.platform == RuntimePlatform.WindowsEditor)
            {
                LogMessage ("PellaRa plugin running in the editor yields unexpected results");
                return false;
            }
            return IGP_Initialize(IgpSdkType.SDKType_Unity);
        }

        /// Requests Notifications
        ///
        /// You should register for notifications so you can
        /// receive timely notifications to update and download content while
        /// in opera.
        ///
        /// The OnGetNotificationsResponse asynchronous callback is triggered when
        /// the request for Notifications is completed.
        public void GetNotifications()
        {
            IGP_GetNotifications();
        }
        
        /// Requests Virtual Goods
        ///
        /// The OnVirtualGoodsResponse asynchronous callback is triggered when
        /// the request for Virtual Goods is completed.
        public void GetVirtualGoods()
        {
            IGP_GetVirtualGoods();
        }
        
        /// Requests to Restore Purchases
        ///@param type - returns the Virtual Good types to restore purchases from
        ///
        /// The OnRestorePurchaseResponse asynchronous callback is triggered when
        /// the request to Restore Purchases is completed.
        public void RestorePurchases(VirtualGoodType type)
        {
            IGP_RestorePurchases(type);
        }
        
        /// Requests to Verify Receipt
        ///@param receiptInfo - returns the receiptInfo required to verify
        ///@param publicKey - public key of the developer
        ///
        /// The OnVerifyReceiptResponse asynchronous callback is triggered when
        /// the request to Verify Receipt is completed.
        public void VerifyReceipt(string receiptInfo, string publicKey)
        {
            IGP_VerifyReceipt(receiptInfo, publicKey);
        }
        
        /// Request to Start Payment Flow to Purchase a Virtual Good
        ///
        /// The OnPurchaseVirtualGoodResponse asynchronous callback is triggered when
        /// the request to Purchase the Virtual Good is completed.
        public void PurchaseVirtualGood(string productSku)
        {
            IGP_PurchaseVirtualGood(productSku);
        }
        
        //Converts unmanaged pointer to list of managed IGP structs
        private List<T> GetData<T>(IntPtr pointer, int count) where T: struct
        {
            List<T> data = null;
            // A count of zero or less yields null, not an empty list, so subscribers must
            // null-check. The pointer is not dereferenced in that case.
            if (count > 0)
            {

                data = new List<T>();

                int size = Marshal.SizeOf(typeof(T));

                for(int i = 0; i < count; ++i)
                {
                    // Native items are contiguous and Marshal.SizeOf bytes apart. For example,
                    // with a size of 24, item 2 starts at pointer + 48. ToInt64 keeps the
                    // arithmetic valid for 64-bit addresses.
                    IntPtr structPtr = new IntPtr(pointer.ToInt64() + (size * i));
                    T managedStruct = (T) Marshal.PtrToStructure(structPtr, typeof(T));
                    
                    data.Add(managedStruct);
                }
            }

            return data;
        }

        /// Simple logger
        /// Creates the common output log pattern and calls Debug.Log
        private static void LogMessage(string format, params object[] parameters)
        {
            String message = String.Format(format, parameters);
            // Prefixes the message with the tick count modulo one million as six digits. For
            // example, a TickCount of 12345678 gives "345678".
            Debug.Log(String.Format("{0:000000} PellaRaPlugin::", Environment.TickCount % 1000000) + message);
        }
        
        //Coroutine that runs for the duration of the plugin
        //This coroutine checks the current state of the plugin and calls
        //the appropiate Native Unity Render Events
        public IEnumerator PellaRaPluginCoroutine()
        {
            CoroutineRunning = true;
            RequestStopCoroutine = false;
            LogMessage("PellaRaPluginCoroutine Started");

            while (!RequestStopCoroutine)
            {
                // Waiting for the end of the frame means plugin render events are issued after the
                // frame's rendering has been queued.
                yield return new WaitForEndOfFrame();

                //Handle Responses from Opera
                StoreResponse response;
                // Drains every queued response within a single frame, and all handlers run on the
                // main thread.
                while (StoreResponseContainer.DequeueResponse(out response))
                {
                    LogMessage("PellaRaPluginCoroutine Starting HandleResponse");
                    response.HandleResponse();
                    LogMessage("PellaRaPluginCoroutine Ended HandleResponse");
                }

                if (CurrentUnityTextureState == UnityTextureState.Drawing)
                {
                    //We set them uniform per frame to keep this snappy because of the GIL.
                    //We can set the individual textures per frame to make it more native and less cross platform
                    //friendly, but then we'll lose the performance we need.
                    GL.IssuePluginEvent(0x0004);
                }
                else if (CurrentUnityTextureState == UnityTextureState.RequestCreate)
                {
                    LogMessage("PellaRaPluginCoroutine RequestCreate Texture");

                    //Issue the Width and Height first because after the Render function is call
                    //The Native side will read those values.
                    GL.IssuePluginEvent(((int)(_textureWidth << 16)) | 0x0001);
                    GL.IssuePluginEvent(((int)(_textureHeight << 16)) |0x0002);
                    GL.IssuePluginEvent(0x0003);
                    

                    // Switches to Drawing right after the create event, so event 3 is issued only
                    // once per start request; a stop request that came meanwhile is kept.
                    lock (PellaRaPlugin.TextureLockObject)
                    {
                        if (currentUnityTextureState == UnityTextureState.RequestCreate)
                            currentUnityTextureState = UnityTextureState.Drawing;
                    }
                }
                else if (CurrentUnityTextureState == UnityTextureState.RequestDestroy)
                {
                    LogMessage("PellaRaPluginCoroutine RequestDestroy Texture");

                    //We immediately set it to not using to stop rendering since the Event call to the Plugin dll
                    //will create an entire second of lag. A start request that came meanwhile is kept.
                    lock (PellaRaPlugin.TextureLockObject)
                    {
                        if (currentUnityTextureState == UnityTextureState.RequestDestroy)
                            currentUnityTextureState = UnityTextureState.NotUsing;
                    }
                    GL.IssuePluginEvent(0x0005);
                }
            }

            LogMessage("PellaRaPluginCoroutine Stopped");
            CoroutineRunning = false;
            // Both flags are cleared on exit, so a later coroutine run starts with no pending stop
            // request.
            RequestStopCoroutine = false;
        }

        /// Requests to Stop Coroutine
        public void StopCoroutine()
        {
            LogMessage ("StopCoroutine Coroutine Stop Request");
            // A stop request is ignored while a texture is requested or in use, so the coroutine
            // cannot exit before it issues the destroy event. The caller must retry once the state
            // is NotUsing.
            if (CoroutineRunning == true
                && CurrentUnityTextureState == UnityTextureState.NotUsing)
            {
                LogMessage("Setting stop request flag");
                RequestStopCoroutine = true;
            }
        }

        #region PLUGIN_THREAD_CALLBACK

        private void StartShowingWindowCallback(uint textureWidth, uint textureHeight)
        {
            LogMessage("StartShowingWindow");
            _textureWidth = textureWidth;
            _textureHeight = textureHeight;
            // Setting the state last means the coroutine never sees RequestCreate with stale
            // dimensions. A second start callback before the texture is destroyed goes through the
            // create sequence again.
            CurrentUnityTextureState = UnityTextureState.RequestCreate;
        }

        private void StopShowingWindowCallback()
        {
            LogMessage("StopShowingWindow");
            CurrentUnityTextureState = UnityTextureState.RequestDestroy;
        }

        #endregion /* PLUGIN_THREAD_CALLBACK */
    }
}
