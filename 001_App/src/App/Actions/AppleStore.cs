/*
 * Bridges the iOS StoreKit plugin to the same store interface as the Amazon version: setup,
 * product lookups, purchases, receipt checks through Resolver, and delivery through the callback
 * given to Load. Load turns off automatic transaction confirmation, creates a StoreKitManager
 * component and subscribes the handlers; Start unsubscribes them and destroys the object. When a
 * purchase event arrives, Resolver's result is cached per transaction in _verifyingReceipt. The
 * later confirmed event looks that result up before delivering the product. WrappingNotNullTask
 * allows one request at a time, and a failed TryAcquire is reported as ConflictOccurred.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using App.Core;
using Archive;
using Core;
using FacebookIntegration;
using Logging;
using UnityEngine;

namespace App.Actions
{
    public sealed class AppleStore : ISceneLoader, IDisposable
    {
        /// <summary>
        /// Gate for the one request in flight. It is released by the handler that ends the request,
        /// or in a catch block when starting the request throws.
        /// </summary>
        private readonly OperationGuard WrappingNotNullTask = new OperationGuard();

        private readonly List<string> _pendingPurchaseTransactionStates = new List<string>();

        /// <summary>
        /// Resolver results keyed by transaction. They are written in OnPurchaseProductCompleted
        /// and read in AskConfirmationTransaction, with the dictionary itself serving as the lock.
        /// Start clears it.
        /// </summary>
        private readonly IDictionary<TransactionRecord, SyncOptions> _verifyingReceipt = new Dictionary<TransactionRecord, SyncOptions>();

        private StoreKitManager _connector;

        private GameObject _gameObject;

        private bool? _isConnected;

        private event Func<string, PriceTier, bool> onDeliverProduct;

        private event Action<PurchaseStatus, IEnumerable<TextEntry>> onProductsInfoReceived;

        private event Action<bool> onSetupCompleted;

        /// <summary>
        /// Both callbacks are required. Automatic confirmation is turned off before the component
        /// is created. Setup then reports false, so Find answers "Not connected." until
        /// _isConnected becomes true.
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

            StoreKitManager.autoConfirmTransactions = false;
            _gameObject = new GameObject("StoreKitManager");
            _connector = _gameObject.AddComponent<StoreKitManager>();
            if (null == _connector)
            {
                throw new InvalidOperationException("AmazonIAPManagerの作成に失敗");
            }
            StoreKitBinding.canMakePayments();
            _connector.addProductIdsReceivedEvent(ProductIdsReceived);
            _connector.addProductIdsFailureReceivedEvent(ProductIdsFailureReceived);
            _connector.addProductPurchasedEvent(OnPurchaseProductCompleted);
            _connector.addProductPurchaseConfirmedEvent(ProductPurchased);
            _connector.restoreCompletedTransactionFailedEvent(FinishRequestWithError);
            _connector.addProductPurchaseDeferredEvent(FinishRequestWithError);
            SetConnected(false);
        }

        private void SetConnected(bool isConnected)
        {
            onSetupCompleted(isConnected);
            _isConnected = isConnected;
        }

        /// <summary>
        /// Key registration needs no work for this store.
        /// </summary>
        public void Unload(IEnumerable<string> keys) { }

        /// <summary>
        /// Turns each product into a TextEntry, using Identifier for Text and Title and Reward for
        /// Language. The finally block resets the pending ids, the callback and the gate even if
        /// the callback throws.
        /// </summary>
        private void ProductIdsReceived(List<ItemRecord> products)
        {
            if (null != onProductsInfoReceived)
            {
                try
                {
                    List<TextEntry> entries = new List<TextEntry>();
                    foreach (var product in products)
                    {
                        var entry = new TextEntry
                        {
                            Text = product.Identifier,
                            Title = product.Identifier,
                            Weight = 0.0f,
                            Language = product.Reward
                        };
                        entries.Add(entry);
                        _pendingPurchaseTransactionStates.Remove(product.Identifier);
                    }
                    onProductsInfoReceived(PurchaseStatus.Success, entries);
                }
                finally
                {
                    _pendingPurchaseTransactionStates.Clear();
                    onProductsInfoReceived = null;
                    WrappingNotNullTask.Release();
                }
            }
        }

        /// <summary>
        /// The error text is not used. The caller only gets UnableToFetchData, and the request
        /// state is reset the same way as on success.
        /// </summary>
        private void ProductIdsFailureReceived(string error)
        {
            if (null != onProductsInfoReceived)
            {
                try
                {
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

        /// <summary>
        /// Both arguments must be non-null, and an empty list is answered with InvalidOrNoProductId
        /// without taking the gate. While an earlier lookup is pending, the call returns without
        /// invoking the callback.
        /// </summary>
        public void LoadAll(IEnumerable<string> productIdentifiers, Action<PurchaseStatus, IEnumerable<TextEntry>> onProductsInfoReceived)
        {
            if (null == onProductsInfoReceived)
            {
                throw new ArgumentNullException("onProductsInfoReceived");
            }

            if (null == productIdentifiers)
            {
                throw new ArgumentNullException("productIdentifiers");
            }

            if (!productIdentifiers.Any())
            {
                onProductsInfoReceived(PurchaseStatus.InvalidOrNoProductId, null);
                return;
            }

            if (_pendingPurchaseTransactionStates.Count == 0) // 別のリクエスト中でないならば
            {
                if (WrappingNotNullTask.TryAcquire())
                {
                    try
                    {
                        _pendingPurchaseTransactionStates.AddRange(productIdentifiers);
                        this.onProductsInfoReceived = onProductsInfoReceived;
                        // The callback is answered right away here. The stored callback, the
                        // pending ids and the gate stay set until ProductIdsReceived or
                        // ProductIdsFailureReceived runs.
                        onProductsInfoReceived(PurchaseStatus.InvalidOrNoProductId, null);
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

        public event Func<string, string, string, SyncOptions> Resolver;

        public event Action<PurchaseStatus, SyncOptions> Progress;

        /// <summary>
        /// With the gate free, both branches report UnableToFetchData through Progress. The gate is
        /// released here only when an exception is thrown.
        /// </summary>
        public void Find(string productId, int quantity, string developerPayload)
        {
            if (WrappingNotNullTask.TryAcquire())
            {
                try
                {
                    if (null == _isConnected || !_isConnected.Value)
                    {
                        Log.Error("Store", "Not connected.");
                        FinishRequestWithStatus(PurchaseStatus.UnableToFetchData);
                        return;
                    }
                    FinishRequestWithStatus(PurchaseStatus.UnableToFetchData);
                }
                catch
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

        /// <summary>
        /// Subscribed for both failed restores and deferred purchases, so either one ends the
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
        /// Confirmed-purchase event. The finally block releases the gate even if delivery or a
        /// subscriber throws.
        /// </summary>
        private void ProductPurchased(TransactionRecord transaction)
        {
            try
            {
                AskConfirmationTransaction(transaction, PriceTier.Success);
            }
            finally
            {
                WrappingNotNullTask.Release();
            }
        }

        /// <summary>
        /// Purchase event. It sends the transaction fields, serialized by ObjectText, to Resolver,
        /// along with the UTF-8 text decoded from the Base64 transaction.Message. The result is
        /// cached for AskConfirmationTransaction. A rejected result ends the request at once as
        /// Error.
        /// </summary>
        private void OnPurchaseProductCompleted(TransactionRecord transaction)
        {
            var info = new Dictionary<string, string>
                {
                    { "transactionId", transaction.TransactionId },
                    { "productIdentifier", transaction.Title },
                    { "transactionState", transaction.Kind.ToString() },
                    { "transactionReceipt", transaction.Message }
                };
            var result = Resolver(ObjectText.Serialize(info), Encoding.UTF8.GetString(Convert.FromBase64String(transaction.Message)), string.Empty);
            lock (_verifyingReceipt)
            {
                // If the same transaction arrives again, the first cached result is kept and Add
                // is not called a second time, since Add would throw.
                if (!_verifyingReceipt.ContainsKey(transaction))
                {
                    _verifyingReceipt.Add(transaction, result);
                }
            }
            if (!result.IsEnabled)
            {
                FinishRequestWithError(null);
            }
        }

        /// <summary>
        /// Teardown shared with Dispose. It clears the connection state, unsubscribes the handlers
        /// and drops cached results, so later confirmations find no entry and are reported as
        /// Error.
        /// </summary>
        public void Start()
        {
            _isConnected = null;
            if (null != _connector)
            {
                _connector.removeProductIdsReceivedEvent(ProductIdsReceived);
                _connector.removeProductIdsFailureReceivedEvent(ProductIdsFailureReceived);
                _connector.removeProductPurchasedEvent(OnPurchaseProductCompleted);
                _connector.removeProductPurchaseConfirmedEvent(ProductPurchased);
                _connector.removeCompletedTransactionFailedEvent(FinishRequestWithError);
                _connector.removeProductPurchaseDeferredEvent(FinishRequestWithError);
            }

            _connector = null;
            lock (_verifyingReceipt)
            {
                _verifyingReceipt.Clear();
            }
            UnityEngine.Object.Destroy(_gameObject);
        }

        public void Dispose()
        {
            Start();
        }

        /// <summary>
        /// Delivery goes ahead only when a cached, enabled Resolver result exists for this
        /// transaction, and every failure is reported as Error. The lock covers only the lookup, so
        /// the delivery callback and the Progress subscribers run outside it.
        /// </summary>
        private void AskConfirmationTransaction(TransactionRecord response, PriceTier purchaseStatus)
        {
            string transactionId = response.TransactionId;
            SyncOptions receipt;
            lock (_verifyingReceipt)
            {
                if (!_verifyingReceipt.TryGetValue(response, out receipt))
                {
                    Log.Error("Store.Deliver", "予期せぬIResponseが来た。amazonIAPBridge.consumeItem({0}) is requested。", transactionId);
                    FinishRequestWithStatus(PurchaseStatus.Error);
                    return;
                }
            }
            if (null == receipt || !receipt.IsEnabled)
            {
                Log.Error("Store.Deliver", "Receipt was not accepted for transaction {0}.", transactionId);
                FinishRequestWithStatus(PurchaseStatus.Error, receipt);
                return;
            }
            // The transaction id, not the product identifier, is the key passed to the delivery
            // callback.
            bool delivered = onDeliverProduct(transactionId, purchaseStatus);
            if (!delivered)
            {
                Log.Error("Store.Deliver", "$Failed to consume the product. But if we now charge users. The user who bought it again. It will not work properly.", transactionId);
                FinishRequestWithStatus(PurchaseStatus.Error, receipt);
                return;
            }

            FinishRequestWithStatus(PurchaseStatus.Success, receipt);
        }
    }
}
