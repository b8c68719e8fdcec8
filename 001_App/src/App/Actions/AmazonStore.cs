/*
 * Bridges an Amazon in-app purchase connector to the app's store callbacks: product lookups,
 * purchases, receipt checks through the Resolver event, and delivery through the callback given to
 * Load. Load creates a hidden GameObject with an AmazonIAPManager component and subscribes the
 * handlers; Start unsubscribes them and destroys that object. One request runs at a time.
 * WrappingNotNullTask is acquired when a request starts and released by whichever response handler
 * finishes it, and a failed TryAcquire is reported as ConflictOccurred. Results go to callers
 * through the onProductsInfoReceived callback for product data and through the Progress event for
 * purchases.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using App.Core;
using Archive;
using Core;
using FacebookIntegration;
using Logging;
using UnityEngine;

namespace App.Actions
{
    public sealed class AmazonStore : ISceneLoader, IDisposable
    {
        /// <summary>
        /// Gate for the single request in flight. It is acquired in LoadAll, Find or
        /// OnDGuideDataReceived_Internal and released by the response handler that ends that
        /// request, or in a catch block when starting the request throws.
        /// </summary>
        private readonly OperationGuard WrappingNotNullTask = new OperationGuard();

        /// <summary>
        /// Product ids of the running LoadAll request. A non-empty list makes LoadAll skip new
        /// requests, and each handler that ends the request clears it.
        /// </summary>
        private readonly List<string> _pendingPurchaseTransactionStates = new List<string>();

        private readonly object _sync = new object();

        private AmazonIAPManager _connector;

        private GameObject _gameObject;

        /// <summary>
        /// Null means not set up or torn down. Find only proceeds when this is true.
        /// </summary>
        private bool? _isConnected;

        /// <summary>
        /// Purchase saved by OnPurchaseProductCompleted until OnAppReceivedVerifyPurchaseResponse
        /// reads it and sets it back to null.
        /// </summary>
        private InAppProduct _lastRequestedItemForPurchase;

        private PriceTier _lastRequestedPurchaseStatus;

        private SyncOptions _lastRequestedReceipt;

        /// <summary>
        /// Holds one DGuide data delivery that arrived while pendingDataReceived was still null, so
        /// Unload can replay it later.
        /// </summary>
        private Hashtable _receivedDataForPendingRequest;

        /// <summary>
        /// Three states: null means key registration has not finished yet, so incoming data is
        /// buffered. True means data is processed on arrival. False means one delivery was already
        /// handled, so later deliveries are not processed.
        /// </summary>
        private bool? pendingDataReceived;

        private event Func<string, PriceTier, bool> onDeliverProduct;

        private event Action<PurchaseStatus, IEnumerable<TextEntry>> onProductsInfoReceived;

        private event Action<bool> onSetupCompleted;

        /// <summary>
        /// Both callbacks are required. The connector component must be created before the six
        /// handlers can be subscribed. Setup then reports success at once through
        /// onSetupCompleted(true).
        /// </summary>
        public void Load(Action<bool> onSetupCompleted, Func<string, PriceTier, bool> onDeliverProduct)
        {
            if (null == onSetupCompleted)
            {
                throw new ArgumentNullException("onSetupCompleted");
            }

            if (null == onDeliverProduct)
            {
                throw new ArgumentNullException("onDeliverProduct");
            }

            this.onDeliverProduct = onDeliverProduct;
            this.onSetupCompleted = onSetupCompleted;

            _gameObject = new GameObject("AmazonIAPManager");
            _connector = _gameObject.AddComponent<AmazonIAPManager>();
            if (null == _connector)
            {
                throw new InvalidOperationException("AmazonIAPManagerの作成に失敗");
            }

            _connector.appReceivedDGuideData(OnDGuideDataReceived);
            _connector.appReceivedEnablingPurchaseForDGuideUserResponse(OnAppReceivedEnablingPurchaseForDGuideUserResponse);
            _connector.sdkReceivedPurchasedItemResponse(OnSdkReceivedPurchasedItemResponse);
            _connector.sdkReceivedPurchaseUpdatesResponse(FinishRequestWithError);
            _connector.sdkReceivedRequestedItemData(OnSdkReceivedRequestedItemData);
            _connector.appReceivedVerifyDGuidePurchaseResponse(OnAppReceivedVerifyDGuidePurchaseResponse);

            SetConnected(true);
        }

        private void SetConnected(bool isConnected)
        {
            // The callback runs before _isConnected is updated, so code inside it still sees the
            // previous connection state.
            onSetupCompleted(isConnected);
            _isConnected = isConnected;
        }

        /// <summary>
        /// Marks key registration as done and, under the same lock as OnDGuideDataReceived, replays
        /// any buffered delivery. The buffered Hashtable is not cleared, so a second call replays
        /// the same data again.
        /// </summary>
        public void Unload(IEnumerable<string> keys)
        {
            lock (_sync)
            {
                pendingDataReceived = true;
                if (null != _receivedDataForPendingRequest)
                {
                    OnDGuideDataReceived_Internal(_receivedDataForPendingRequest["receivedItems"] as List<string>, _receivedDataForPendingRequest["receivedInvalidItems"] as List<InAppProduct>);
                }
            }
        }

        private void OnDGuideDataReceived(List<string> receivedItems, List<InAppProduct> receivedInvalidItems)
        {
            lock (_sync)
            {
                // The lock keeps this check and the buffering atomic with Unload, so a delivery
                // cannot slip between the flag change and the replay.
                if (pendingDataReceived != null && pendingDataReceived.Value == true) // キーの登録が完了していたら
                {
                    OnDGuideDataReceived_Internal(receivedItems, receivedInvalidItems);
                    pendingDataReceived = false;
                }
                else if (pendingDataReceived == null) // キーの登録が中、に届いたら
                {
                    // あとで処理
                    _receivedDataForPendingRequest = new Hashtable();
                    _receivedDataForPendingRequest["receivedItems"] = receivedItems;
                    _receivedDataForPendingRequest["receivedInvalidItems"] = receivedInvalidItems;
                }
            }
        }

        private void OnDGuideDataReceived_Internal(List<string> receivedItems, List<InAppProduct> receivedInvalidItems)
        {
            // Picks the invalid items whose Title is missing from receivedItems. For example,
            // receivedItems ["a"] with invalid titles "a" and "b" gives ["b"]. Only the first such
            // item is processed per call, and only when the gate is free.
            InAppProduct[] undelivered = receivedInvalidItems.Where(p => !receivedItems.Contains(p.Title)).ToArray();
            if (0 < undelivered.Length && WrappingNotNullTask.TryAcquire())
            {
                try
                {
                    // On success the gate stays held until OnAppReceivedVerifyPurchaseResponse
                    // releases it.
                    OnPurchaseProductCompleted(undelivered[0], PriceTier.Success);
                }
                catch (Exception)
                {
                    WrappingNotNullTask.Release();
                    throw;
                }
            }
        }

        /// <summary>
        /// Product-data failure path. It only acts while a LoadAll callback is pending. The finally
        /// block resets the request state even if the callback throws.
        /// </summary>
        private void OnAppReceivedEnablingPurchaseForDGuideUserResponse()
        {
            if (null != onProductsInfoReceived)
            {
                try
                {
                    Log.Error("AmazonStore.ProductData", "Received error from AmazonIAPManager.");
                    onProductsInfoReceived(PurchaseStatus.UnableToFetchData, null);
                }
                finally
                {
                    _pendingPurchaseTransactionStates.Clear();
                    onProductsInfoReceived = null;
                    WrappingNotNullTask.Release();
                }
            }
        }

        public void LoadAll(IEnumerable<string> productIdentifiers, Action<PurchaseStatus, IEnumerable<TextEntry>> onProductsInfoReceived)
        {
            if (null == onProductsInfoReceived)
            {
                throw new ArgumentNullException("onProductsInfoReceived");
            }

            // An empty id list is answered right away with InvalidOrNoProductId, without taking
            // the gate.
            if (productIdentifiers.Count() == 0)
            {
                onProductsInfoReceived(PurchaseStatus.InvalidOrNoProductId, null);
                return;
            }

            // While another lookup is still pending, the call returns without ever invoking the
            // callback.
            if (_pendingPurchaseTransactionStates.Count == 0) // 別のリクエスト中でないならば
            {
                if (WrappingNotNullTask.TryAcquire())
                {
                    try
                    {
                        // State is recorded before the bridge call, because the response handlers
                        // depend on the pending list and the stored callback.
                        _pendingPurchaseTransactionStates.AddRange(productIdentifiers);
                        this.onProductsInfoReceived = onProductsInfoReceived;
                        AndroidUnlockBridge.InvokeStringArray(_pendingPurchaseTransactionStates.ToArray());
                    }
                    catch (Exception)
                    {
                        WrappingNotNullTask.Release();
                        throw;
                    }
                }
                else
                {
                    onProductsInfoReceived(PurchaseStatus.ConflictOccurred, null);
                }
            }
        }

        /// <summary>
        /// Turns each returned item into a TextEntry, using Subtitle for both Text and Title and
        /// Amount for Language. The finally block clears the pending ids, drops the callback and
        /// releases the gate whether or not the callback throws. invalidSkus is not read here.
        /// </summary>
        private void OnSdkReceivedRequestedItemData(List<string> invalidSkus, List<SmsMessage> items)
        {
            if (null != onProductsInfoReceived)
            {
                try
                {
                    List<TextEntry> products = new List<TextEntry>();
                    foreach (var item in items)
                    {
                        var product = new TextEntry
                        {
                            Text = item.Subtitle,
                            Title = item.Subtitle,
                            Weight = 0.0f,
                            Language = item.Amount
                        };
                        products.Add(product);
                        _pendingPurchaseTransactionStates.Remove(item.Subtitle);
                    }
                    onProductsInfoReceived(PurchaseStatus.Success, products);
                }
                finally
                {
                    _pendingPurchaseTransactionStates.Clear();
                    onProductsInfoReceived = null;
                    WrappingNotNullTask.Release();
                }
            }
        }

        private void OnAppReceivedVerifyDGuidePurchaseResponse()
        {
            Log.Error("AmazonStore.Verify", "Received error from AmazonIAPManager.");
        }

        public event Func<string, string, string, SyncOptions> Resolver;

        public event Action<PurchaseStatus, SyncOptions> Progress;

        /// <summary>
        /// Starts a purchase when connected and the gate is free. Otherwise the failure is reported
        /// through Progress. After a successful bridge call the gate stays held until a purchase
        /// response handler releases it.
        /// </summary>
        public void Find(string productId, int quantity, string developerPayload)
        {
            if (null == _isConnected || !_isConnected.Value)
            {
                Log.Error("Store", "Not connected.");
                FinishRequestWithStatus(PurchaseStatus.UnableToFetchData);
                return;
            }

            if (WrappingNotNullTask.TryAcquire())
            {
                try
                {
                    AndroidUnlockBridge.InvokeStringArg(productId);
                }
                catch (Exception)
                {
                    WrappingNotNullTask.Release();
                    throw;
                }
            }
            else
            {
                // 処理中
                FinishRequestWithStatus(PurchaseStatus.ConflictOccurred);
            }
        }

        private void OnSdkReceivedPurchasedItemResponse(InAppProduct item)
        {
            OnPurchaseProductCompleted(item, PriceTier.Success);
        }

        /// <summary>
        /// Also subscribed as the purchase-updates handler, so that response ends the current
        /// request as Error. The finally block releases the gate even if a Progress subscriber
        /// throws.
        /// </summary>
        private void FinishRequestWithError(string message = null)
        {
            try
            {
                FinishRequestWithStatus(PurchaseStatus.Error);
            }
            finally
            {
                WrappingNotNullTask.Release();
                if (null != message)
                {
                    Log.Error("Store", message);
                }
            }
        }

        /// <summary>
        /// Does nothing when Progress has no subscribers.
        /// </summary>
        private void FinishRequestWithStatus(PurchaseStatus status, SyncOptions receipt = null)
        {
            if (null != Progress)
            {
                Progress(status, receipt);
            }
        }

        /// <summary>
        /// Saves the item and status for the verify response, then subscribes a one-shot verify
        /// handler before calling the bridge, so the reply is not missed.
        /// </summary>
        private void OnPurchaseProductCompleted(InAppProduct item, PriceTier purchaseStatus)
        {
            _lastRequestedItemForPurchase = item;
            _lastRequestedPurchaseStatus = purchaseStatus;
            _connector.appReceivedVerifyDGuidePurchaseResponse(OnAppReceivedVerifyPurchaseResponse);
            AndroidUnlockBridge.InvokeNoArg();
        }

        /// <summary>
        /// Sends title, productId and the receipt, serialized by ObjectText, to Resolver. An
        /// enabled result leads to delivery, and anything else ends the request as Error. The
        /// finally block unsubscribes this one-shot handler, forgets the item and releases the
        /// gate.
        /// </summary>
        private void OnAppReceivedVerifyPurchaseResponse(string receipt)
        {
            try
            {
                var info = new Dictionary<string, string>
                {
                    { "title", _lastRequestedItemForPurchase.Title },
                    { "productId", _lastRequestedItemForPurchase.ProductId },
                    { "receipt", receipt }
                };
                var result = Resolver(ObjectText.Serialize(info), _lastRequestedItemForPurchase.ProductId, string.Empty);
                _lastRequestedReceipt = result;

                if (result.IsEnabled)
                {
                    OnVerifyReceiptForProductCompleted(_lastRequestedItemForPurchase, _lastRequestedPurchaseStatus);
                }
                else
                {
                    FinishRequestWithError(null);
                }
            }
            finally
            {
                _connector.removeAppReceivedVerifyDGuidePurchaseResponse(OnAppReceivedVerifyPurchaseResponse);
                _lastRequestedItemForPurchase = null;
                WrappingNotNullTask.Release();
            }
        }

        /// <summary>
        /// The item Title is the identifier passed to the delivery callback. The receipt that
        /// Resolver returned goes out with both the Success and the Error status.
        /// </summary>
        private void OnVerifyReceiptForProductCompleted(InAppProduct item, PriceTier procurementStatus)
        {
            string identifier = item.Title;

            bool delivered = onDeliverProduct(identifier, procurementStatus); // 正常に処理できた
            if (!delivered)
            {
                Log.Error("Store.Deliver", "$Failed to consume the product. But if we now charge users. The user who bought it again. It will not work properly.", identifier);
                FinishRequestWithStatus(PurchaseStatus.Error, _lastRequestedReceipt);
            }
            else
            {
                FinishRequestWithStatus(PurchaseStatus.Success, _lastRequestedReceipt);
            }
        }

        /// <summary>
        /// Teardown shared with Dispose. It clears the connection state, so Find reports not
        /// connected until Load runs again, and unsubscribes the handlers before destroying the
        /// connector's GameObject.
        /// </summary>
        public void Start()
        {
            _isConnected = null;
            if (null != _connector)
            {
                _connector.removeAppReceivedDGuideData(OnDGuideDataReceived);
                _connector.removeAppReceivedEnablingPurchaseForDGuideUserResponse(OnAppReceivedEnablingPurchaseForDGuideUserResponse);
                _connector.removeSdkReceivedPurchasedItemResponse(OnSdkReceivedPurchasedItemResponse);
                _connector.removeSdkReceivedPurchaseUpdatesResponse(FinishRequestWithError);
                _connector.removeSdkReceivedRequestedItemData(OnSdkReceivedRequestedItemData);
                _connector.removeAppReceivedVerifyDGuidePurchaseResponse(OnAppReceivedVerifyDGuidePurchaseResponse);
            }

            _connector = null;
            UnityEngine.Object.Destroy(_gameObject);
        }

        public void Dispose()
        {
            Start();
        }
    }
}
