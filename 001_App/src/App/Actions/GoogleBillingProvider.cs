/*
 * Drives in-app billing through a GoogleIABManager component and the static GoogleIab calls,
 * behind the ISceneLoader interface. Load creates the component, subscribes to its events and
 * starts initialization; only the first supported or not-supported result reaches the caller. An
 * OperationGuard lets only one asynchronous operation run at a time: each start acquires it, and
 * the matching success or failure handler releases it. Purchase flow: Find calls PurchaseProduct.
 * Verification sets pendingOptions through Resolver. Success consumes the item. The consume result
 * runs the validator and raises Progress. Inventory queries from Unload and LoadAll also pass
 * owned purchases through Resolver to consume them. Start and Dispose tear everything down.
 */
namespace App.Actions
{
	using Algorithms;
	using App.Core;
	using Archive;
	using Behaviors;
	using FacebookIntegration;
	using Logging;
	using System;
	using System.Collections.Generic;
	using UnityEngine;
	using global::Core;
	using Strings = Text2.Messages2;

	public sealed class GoogleBillingProvider : ISceneLoader, IDisposable
	{
		/// <summary>
		/// Example: queryRetries starts at 0, and failures at counts 0 through 4 each retry and
		/// raise it to 5. The next failure finds 5 and reports Error, so a product query runs at
		/// most six times.
		/// </summary>
		private const int MaxQueryRetries = 5;

		/// <summary>
		/// When null, logging is turned off and Init gets null; otherwise logging is on and the key
		/// comes from the provider.
		/// </summary>
		private readonly Func<string> publicKeyProvider;

		private GoogleIABManager billingManager;

		private GameObject billingObject;

		/// <summary>
		/// Null before initialization reports back and again after Start; Find goes ahead only when
		/// this is true.
		/// </summary>
		private bool? billingSupported;

		private volatile int queryRetries;

		/// <summary>
		/// Allows one inventory re-query after a purchase error containing a given text; Unload,
		/// LoadAll, Find and ConsumeOwned clear it.
		/// </summary>
		private volatile bool queryRetried;

		/// <summary>
		/// Set by Resolver during verification or ConsumeOwned, then read when the purchase
		/// succeeds and sent with the consume result.
		/// </summary>
		private SyncOptions pendingOptions;

		/// <summary>
		/// Kept from Unload so OnPurchaseFailed can query the inventory again.
		/// </summary>
		private IEnumerable<string> inventorySkus;

		private event Func<string, PriceTier, bool> purchaseValidator;

		/// <summary>
		/// Cleared after its first call, so a later supported or not-supported event is ignored.
		/// </summary>
		private event Action<bool> initializedCallback;

		private event Action<PurchaseStatus, IEnumerable<TextEntry>> productsCallback;

		public event Func<string, string, string, SyncOptions> Resolver;

		public event Action<PurchaseStatus, SyncOptions> Progress;

		private readonly OperationGuard guard = new OperationGuard();

		/// <summary>
		/// Skus awaiting product details. LoadAll starts a query only while this list is empty;
		/// otherwise it returns without calling its callback.
		/// </summary>
		private readonly List<string> pendingSkus = new List<string>();

		public GoogleBillingProvider(Func<string> publicKeyProvider = null)
		{
			this.publicKeyProvider = publicKeyProvider;
		}

		/// <summary>
		/// Both arguments are required. The guard acquired here is released by OnBillingSupported
		/// or OnBillingNotSupported, including when Init throws.
		/// </summary>
		public void Load(Action<bool> onInitialized, Func<string, PriceTier, bool> validator)
		{
			if (null == onInitialized)
			{
				throw new ArgumentNullException(Strings.vU());
			}
			if (null == validator)
			{
				throw new ArgumentNullException(Strings.vu());
			}
			this.initializedCallback = onInitialized;
			this.purchaseValidator = validator;
			this.billingObject = new GameObject(Strings.Wc());
			this.billingManager = this.billingObject.AddComponent<GoogleIABManager>();
			if (null == this.billingManager)
			{
				throw new InvalidOperationException(Strings.vv());
			}
			this.billingManager.BillingSupported += new Action(this.OnBillingSupported);
			this.billingManager.BillingNotSupported += new Action<string>(this.OnBillingNotSupported);
			this.billingManager.PurchaseSucceeded += new Action<ItemRecord2>(this.OnPurchaseSucceeded);
			this.billingManager.PurchaseFailed += new Action<string>(this.OnPurchaseFailed);
			this.billingManager.PurchaseCompleteAwaitingVerification += new Action<string, string>(this.OnPurchaseAwaitingVerification);
			this.billingManager.ConsumePurchaseSucceeded += new Action<ItemRecord2>(this.OnConsumeSucceeded);
			this.billingManager.ConsumePurchaseFailed += new Action<string>(this.OnConsumeFailed);
			if (this.guard.TryAcquire())
			{
				try
				{
					GoogleIab.EnableLogging(null != this.publicKeyProvider);
					GoogleIab.Init(this.publicKeyProvider?.Invoke());
				}
				catch (Exception exception)
				{
					Log.Error(Strings.WD(), Strings.Wd(), new object[]
					{
						exception.ToString()
					});
					this.OnBillingNotSupported(exception.Message);
				}
			}
			else
			{
				// When the guard is busy, the failure is only logged and the init callback stays
				// unanswered.
				Log.Error(Strings.WD(), Strings.WE(), new object[0]);
			}
		}

		private void OnBillingSupported()
		{
			if (null != this.initializedCallback)
			{
				this.billingSupported = new bool?(true);
				this.guard.Release();
				this.initializedCallback(true);
				this.initializedCallback = null;
			}
		}

		private void OnBillingNotSupported(string error)
		{
			if (null != this.initializedCallback)
			{
				this.billingSupported = new bool?(false);
				this.guard.Release();
				this.initializedCallback(false);
				this.initializedCallback = null;
			}
		}

		/// <summary>
		/// Stores the skus and queries the inventory so owned purchases get consumed.
		/// </summary>
		public void Unload(IEnumerable<string> skus)
		{
			if (null == skus)
			{
				throw new ArgumentNullException(Strings.WB());
			}
			this.queryRetried = false;
			this.inventorySkus = skus;
			this.QueryInventory();
		}

		private void QueryInventory()
		{
			// Handlers are attached for each query, with the guard held, because LoadAll uses the
			// same manager query events with its own handlers.
			if (this.guard.TryAcquire())
			{
				try
				{
					this.billingManager.QueryInventorySucceeded += new Action<List<ItemRecord2>, List<ItemSummary>>(this.OnInventoryQueried);
					this.billingManager.QueryInventoryFailed += new Action<string>(this.OnInventoryQueryFailed);
					// Skus starting with a given prefix are left out of the store query.
					GoogleIab.QueryInventory(Enumerables.ToArray<string>(Enumerables.Where<string>(this.inventorySkus, sku => !sku.StartsWith(Strings.WA()))));
				}
				catch (Exception exception)
				{
					this.OnInventoryQueryFailed(exception.Message);
				}
			}
			else
			{
				Log.Error(Strings.vw(), Strings.WE(), new object[0]);
			}
		}

		private void OnInventoryQueried(List<ItemRecord2> purchases, List<ItemSummary> products)
		{
			this.DetachInventoryHandlers();
			// The guard is released before ConsumeOwned, which must acquire it again.
			this.guard.Release();
			this.ConsumeOwned(purchases);
		}

		/// <summary>
		/// Errors containing a given text are not logged; in every case the handlers are detached
		/// and the guard released, with no caller notified.
		/// </summary>
		private void OnInventoryQueryFailed(string error)
		{
			try
			{
				if (error != null && !error.Contains(Strings.We()))
				{
					Log.Error(Strings.vw(), Strings.WF(), new object[]
					{
						error
					});
				}
			}
			finally
			{
				this.DetachInventoryHandlers();
				this.guard.Release();
			}
		}

		private void DetachInventoryHandlers()
		{
			this.billingManager.QueryInventorySucceeded -= new Action<List<ItemRecord2>, List<ItemSummary>>(this.OnInventoryQueried);
			this.billingManager.QueryInventoryFailed -= new Action<string>(this.OnInventoryQueryFailed);
		}

		public void LoadAll(IEnumerable<string> skus, Action<PurchaseStatus, IEnumerable<TextEntry>> callback)
		{
			if (null == callback)
			{
				throw new ArgumentNullException(Strings.TB());
			}
			if (null == skus)
			{
				throw new ArgumentNullException(Strings.WB());
			}
			// Empty input reports NoProducts to the callback.
			if (!Enumerables.Any<string>(skus))
			{
				callback(PurchaseStatus.NoProducts, null);
			}
			this.queryRetried = false;
			if (this.pendingSkus.Count == 0)
			{
				if (this.guard.TryAcquire())
				{
					try
					{
						this.pendingSkus.AddRange(skus);
						this.productsCallback = callback;
						this.billingManager.QueryInventorySucceeded += new Action<List<ItemRecord2>, List<ItemSummary>>(this.OnProductsQueried);
						this.billingManager.QueryInventoryFailed += new Action<string>(this.OnProductsQueryFailed);
						GoogleIab.QueryInventory(Enumerables.ToArray<string>(Enumerables.Where<string>(this.pendingSkus, sku => !sku.StartsWith(Strings.WA()))));
					}
					catch (Exception exception)
					{
						this.OnProductsQueryFailed(exception.Message);
					}
				}
				else
				{
					// Another operation holds the guard, so the caller gets Busy.
					callback(PurchaseStatus.Busy, null);
				}
			}
		}

		private void DetachProductHandlers()
		{
			this.billingManager.QueryInventorySucceeded -= new Action<List<ItemRecord2>, List<ItemSummary>>(this.OnProductsQueried);
			this.billingManager.QueryInventoryFailed -= new Action<string>(this.OnProductsQueryFailed);
		}

		/// <summary>
		/// Example: pending skus a, b and Pc, where Pc has the excluded prefix, and the store
		/// returns only a; the list then holds a plus a local entry for Pc with weight 1.23 and a
		/// culture-formatted label, and b is left out.
		/// </summary>
		private void OnProductsQueried(List<ItemRecord2> purchases, List<ItemSummary> products)
		{
			try
			{
				List<TextEntry> list = new List<TextEntry>();
				foreach (ItemSummary product in products)
				{
					list.Add(new TextEntry
					{
						Text = product.Text,
						Title = product.Text,
						Weight = 0f,
						Language = product.Label
					});
					this.pendingSkus.Remove(product.Text);
				}
				foreach (string sku in this.pendingSkus)
				{
					if (sku.StartsWith(Strings.WA()))
					{
						list.Add(new TextEntry
						{
							Text = sku,
							Title = sku,
							Weight = 1.23f,
							Language = CultureHelper.FormatForCulture(Strings.UN(), 1.23f)
						});
					}
				}
				this.productsCallback(PurchaseStatus.Success, list);
			}
			finally
			{
				// The guard is released in finally before ConsumeOwned below, which must acquire
				// it.
				this.DetachProductHandlers();
				this.queryRetries = 0;
				this.guard.Release();
			}
			this.ConsumeOwned(purchases);
		}

		private void OnProductsQueryFailed(string error)
		{
			try
			{
				// A retry copies and clears pendingSkus and releases the guard first, so the
				// nested LoadAll passes its empty-list and guard checks.
				if (this.queryRetries < MaxQueryRetries)
				{
					List<string> list = new List<string>(this.pendingSkus);
					this.pendingSkus.Clear();
					this.queryRetries++;
					this.guard.Release();
					this.LoadAll(list, this.productsCallback);
				}
				else
				{
					this.pendingSkus.Clear();
					this.guard.Release();
					Log.Error(string.Format(Strings.Wf(), this.queryRetries), Strings.WG(), new object[]
					{
						error
					});
					this.queryRetries = 0;
					this.productsCallback(PurchaseStatus.Error, null);
				}
			}
			finally
			{
				this.DetachProductHandlers();
			}
		}

		/// <summary>
		/// Requires a positive billing-support result; the guard stays held until the purchase or
		/// its consumption finishes.
		/// </summary>
		public void Find(string sku, int quantity, string payload)
		{
			if (true != this.billingSupported)
			{
				Log.Error(Strings.sQ(), Strings.vy(), new object[0]);
				this.RaiseProgress(PurchaseStatus.Error, null);
			}
			else if (this.guard.TryAcquire())
			{
				try
				{
					this.queryRetried = false;
					GoogleIab.PurchaseProduct(sku, payload);
				}
				catch (Exception exception)
				{
					this.OnPurchaseFailed(exception.Message);
				}
			}
			else
			{
				this.RaiseProgress(PurchaseStatus.Busy, null);
			}
		}

		/// <summary>
		/// Consumes by Description only when Resolver enabled the pending options; otherwise this
		/// counts as a failure with no error text, so the guard is released and nothing is logged.
		/// </summary>
		private void OnPurchaseSucceeded(ItemRecord2 purchase)
		{
			if (this.pendingOptions.IsEnabled)
			{
				GoogleIab.ConsumeProduct(purchase.Description);
			}
			else
			{
				this.OnPurchaseFailed(null);
			}
		}

		/// <summary>
		/// Raises Failed and releases the guard. Errors containing one text are ignored. Errors
		/// containing another text cause one inventory re-query, if Unload stored skus, so an owned
		/// purchase can be consumed. Anything else is logged.
		/// </summary>
		private void OnPurchaseFailed(string error)
		{
			try
			{
				this.RaiseProgress(PurchaseStatus.Failed, null);
			}
			finally
			{
				this.guard.Release();
				if (error != null && !error.Contains(Strings.Wg()))
				{
					if (!this.queryRetried && this.inventorySkus != null && error.Contains(Strings.WH()))
					{
						this.queryRetried = true;
						this.QueryInventory();
					}
					else
					{
						Log.Error(Strings.sQ(), error, new object[0]);
					}
				}
			}
		}

		private void OnPurchaseAwaitingVerification(string purchaseData, string signature)
		{
			// Resolver is invoked without a null check, so it needs a subscriber before any
			// purchase reaches verification.
			this.pendingOptions = this.Resolver(purchaseData, purchaseData, signature);
		}

		private void OnConsumeSucceeded(ItemRecord2 purchase)
		{
			try
			{
				string description = purchase.Description;
				bool accepted;
				// The default Kind counts as purchased, Closed as cancelled and any other value as
				// refunded; the validator's answer decides between Success and Failed.
				if (default(ItemRecord2.ItemState) == purchase.Kind)
				{
					accepted = this.purchaseValidator(description, PriceTier.Purchased);
				}
				else if (ItemRecord2.ItemState.Closed == purchase.Kind)
				{
					accepted = this.purchaseValidator(description, PriceTier.Cancelled);
				}
				else
				{
					accepted = this.purchaseValidator(description, PriceTier.Refunded);
				}
				if (!accepted)
				{
					Log.Error(Strings.vZ(), Strings.vz(), new object[]
					{
						description
					});
					this.RaiseProgress(PurchaseStatus.Failed, this.pendingOptions);
				}
				else
				{
					this.RaiseProgress(PurchaseStatus.Success, this.pendingOptions);
				}
			}
			finally
			{
				this.guard.Release();
			}
		}

		private void OnConsumeFailed(string error)
		{
			try
			{
				this.RaiseProgress(PurchaseStatus.Failed, null);
			}
			finally
			{
				this.guard.Release();
				if (null != error)
				{
					Log.Error(Strings.vZ(), Strings.Wh(), new object[]
					{
						error
					});
				}
			}
		}

		private void RaiseProgress(PurchaseStatus status, SyncOptions options = null)
		{
			if (null != this.Progress)
			{
				this.Progress(status, options);
			}
		}

		/// <summary>
		/// Unbinds the service, unsubscribes every manager event and destroys the object; Load must
		/// run again before further use.
		/// </summary>
		public void Start()
		{
			this.billingSupported = null;
			try
			{
				GoogleIab.UnbindService();
			}
			catch (Exception)
			{
			}
			if (null != this.billingManager)
			{
				this.billingManager.BillingSupported -= new Action(this.OnBillingSupported);
				this.billingManager.BillingNotSupported -= new Action<string>(this.OnBillingNotSupported);
				this.billingManager.PurchaseSucceeded -= new Action<ItemRecord2>(this.OnPurchaseSucceeded);
				this.billingManager.PurchaseFailed -= new Action<string>(this.OnPurchaseFailed);
				this.billingManager.PurchaseCompleteAwaitingVerification -= new Action<string, string>(this.OnPurchaseAwaitingVerification);
				this.billingManager.ConsumePurchaseSucceeded -= new Action<ItemRecord2>(this.OnConsumeSucceeded);
				this.billingManager.ConsumePurchaseFailed -= new Action<string>(this.OnConsumeFailed);
			}
			this.billingManager = null;
			UnityEngine.Object.Destroy(this.billingObject);
		}

		/// <summary>
		/// Does nothing when the list is empty or the guard is busy. Each non-null purchase is
		/// serialized to JSON and passed with its Note to Resolver. Example: with three purchases
		/// where only the second is enabled, only the second is consumed and pendingOptions keeps
		/// its options.
		/// </summary>
		private void ConsumeOwned(List<ItemRecord2> purchases)
		{
			if (0 < purchases.Count && this.guard.TryAcquire())
			{
				this.queryRetried = false;
				try
				{
					Log.Notice(Strings.WI(), new object[]
					{
						purchases.Count
					});
					List<string> consumable = new List<string>(purchases.Count);
					foreach (ItemRecord2 purchase in Enumerables.Where<ItemRecord2>(purchases, p => null != p))
					{
						Dictionary<string, object> data = new Dictionary<string, object>
						{
							{ Strings.QL(), purchase.Name },
							{ Strings.Qk(), purchase.Identifier },
							{ Strings.Ql(), purchase.Description },
							{ Strings.Qm(), purchase.Amount },
							{ Strings.QN(), (int)purchase.Kind }
						};
						// The category key is added only when a category exists.
						if (null != purchase.Category)
						{
							data.Add(Strings.QM(), purchase.Category);
						}
						data.Add(Strings.Qn(), purchase.Region);
						string json = ObjectText.Serialize(data);
						this.pendingOptions = this.Resolver(json, json, purchase.Note);
						if (this.pendingOptions.IsEnabled)
						{
							consumable.Add(purchase.Description);
							break;
						}
					}
					if (0 < consumable.Count)
					{
						// OnConsumeSucceeded or OnConsumeFailed releases the guard after this
						// call.
						GoogleIab.ConsumeProducts(consumable.ToArray());
					}
				}
				catch (Exception exception)
				{
					// An exception here is handled as a consume failure, which releases the guard.
					this.OnConsumeFailed(Strings.Wi() + exception.Message);
				}
			}
		}

		public void Dispose()
		{
			this.Start();
		}

		/// <summary>
		/// JSON-mapped purchase record; State casts the raw purchaseState integer to PriceTier.
		/// </summary>
		public sealed class PurchaseData
		{
			[JsonMember(PropertyName = "purchaseTime")]
			public long PurchaseTime;

			[JsonMember(PropertyName = "purchaseState")]
			private int purchaseState;

			[JsonMember(PropertyName = "developerPayload")]
			public string DeveloperPayload = string.Empty;

			[JsonMember(PropertyName = "orderId")]
			public string OrderId = string.Empty;

			[JsonMember(PropertyName = "packageName")]
			public string PackageName = string.Empty;

			[JsonMember(PropertyName = "productId")]
			public string ProductId = string.Empty;

			[JsonMember(PropertyName = "purchaseToken")]
			public string PurchaseToken = string.Empty;

			public PriceTier State
			{
				get
				{
					return (PriceTier)this.purchaseState;
				}
			}
		}
	}
}
