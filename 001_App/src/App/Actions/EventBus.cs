/*
 * Wraps an unlock handler behind the ISceneLoader purchase interface and reports results through
 * the Progress and PendingPurchaseFound events. Load must run first: it creates the UnlockParams
 * and UnlockHandler that every other method uses, and sets the validator that Find calls. A
 * payment starts with StartPayment, which stores the extension id in unlockParams and creates a
 * PixtelSmsPaymentManager object. That manager polls UpdatePaymentStep, which reads the same id
 * back through GetExtensionId. A finished payment goes through CompletePurchase, which raises
 * success via Find and then resets the in-app state. OnPaymentFinished and Dispose unregister the
 * handler.
 */
namespace App.Actions
{
	using Algorithms;
	using Archive;
	using FacebookIntegration;
	using System;
	using System.Collections.Generic;
	using UnityEngine;
	using global::Core;
	using Strings = Text2.Messages2;

	public sealed class EventBus : ISceneLoader, IDisposable
	{
		/// <summary>
		/// Product catalog searched by Id, InAppCode or ProductId; Enumerables.First throws when
		/// nothing matches, so each caller wraps it in a try block.
		/// </summary>
		private readonly IEnumerable<ResetEvent> products;

		private readonly string serviceId;

		private readonly string serviceKey;

		/// <summary>
		/// Null until Load runs and again after Dispose; most methods check it, and the others rely
		/// on their catch blocks.
		/// </summary>
		private UnlockHandler unlockHandler;

		private UnlockParams unlockParams;

		/// <summary>
		/// Set by Load and invoked by Find without a null check, so Find needs Load to have run.
		/// </summary>
		private event Func<string, PriceTier, bool> purchaseValidator;

		public event Func<string, string, string, SyncOptions> Resolver;

		public event Action<PurchaseStatus, SyncOptions> Progress;

		/// <summary>
		/// Raised by Unload with the first product whose in-app state is Pending.
		/// </summary>
		public event Action<ResetEvent> PendingPurchaseFound;

		public EventBus(string serviceId, string serviceKey, IEnumerable<ResetEvent> products)
		{
			this.serviceId = serviceId;
			this.serviceKey = serviceKey;
			this.products = products;
		}

		/// <summary>
		/// Builds the handler synchronously and always reports true.
		/// </summary>
		public void Load(Action<bool> onInitialized, Func<string, PriceTier, bool> validator)
		{
			this.purchaseValidator = validator;
			this.unlockParams = new UnlockParams(this.serviceId, this.serviceKey, false);
			this.unlockHandler = new UnlockHandler(this.unlockParams);
			onInitialized(true);
		}

		/// <summary>
		/// Reads the inbox, then takes a result: a positive value is a product Id whose InAppCode
		/// is reported through Find, and -2 starts a scan for a pending product.
		/// </summary>
		public void Unload(IEnumerable<string> skus)
		{
			int result = 0;
			string code = string.Empty;
			try
			{
				if (null != this.unlockHandler)
				{
					this.unlockHandler.ReadInbox();
					result = this.unlockHandler.TakeInAppResult();
					if (0 < result)
					{
						// An Id with no matching product throws here; the catch below logs it and
						// returns before Find runs.
						code = Enumerables.First<ResetEvent>(this.products, v => v.Id == result).InAppCode;
					}
				}
			}
			catch (Exception exception)
			{
				Log.Error(Strings.WJ(), Strings.Wj(), new object[]
				{
					exception.Message
				});
				return;
			}
			if (0 < result)
			{
				this.Find(code, 1, null);
			}
			else if (-2 == result)
			{
				// Example: QueryInApp returns -2 (None) for product A and -1 (Pending) for product
				// B; B is chosen, its price is filled in and the loop stops, so only the first
				// pending product is reported.
				ResetEvent pending = null;
				try
				{
					foreach (ResetEvent product in this.products)
					{
						UnlockState state = (UnlockState)this.unlockHandler.QueryInApp(product.InAppCode);
						if (UnlockState.Pending == state)
						{
							pending = product;
							pending.Price = this.FormatPrice(pending.InAppCode);
							break;
						}
					}
				}
				catch (Exception exception2)
				{
					Log.Error(Strings.WJ(), Strings.WK(), new object[]
					{
						exception2.Message
					});
				}
				// The event is raised only when there is a subscriber and a pending product was
				// found; an exception during the scan leaves pending at null unless it was already
				// set.
				if (null != this.PendingPurchaseFound && null != pending)
				{
					this.PendingPurchaseFound(pending);
				}
			}
		}

		/// <summary>
		/// Maps each sku to a product by ProductId. A sku with no product throws into the empty
		/// catch and is dropped, and the callback always gets Success, even with an empty list.
		/// </summary>
		public void LoadAll(IEnumerable<string> skus, Action<PurchaseStatus, IEnumerable<TextEntry>> callback)
		{
			List<TextEntry> list = new List<TextEntry>();
			foreach (string text in skus)
			{
				try
				{
					ResetEvent product = Enumerables.First<ResetEvent>(this.products, v => v.ProductId == text);
					string code = product.InAppCode;
					// The price is fetched once and cached on the shared ResetEvent. FormatPrice
					// returns a non-null string even on error, so a failed lookup is not retried.
					if (null == product.Price)
					{
						product.Price = this.FormatPrice(code);
					}
					// Text holds the sku, Title the in-app code and Language the formatted price.
					TextEntry entry = new TextEntry
					{
						Text = text,
						Title = code,
						Weight = 0f,
						Language = product.Price
					};
					list.Add(entry);
				}
				catch (Exception)
				{
				}
			}
			callback(PurchaseStatus.Success, list);
		}

		/// <summary>
		/// Raises success through Find before resetting the in-app state. Any error from either
		/// call is swallowed.
		/// </summary>
		private void CompletePurchase(string code)
		{
			try
			{
				if (null != this.unlockHandler)
				{
					this.Find(code, 1, null);
					this.unlockHandler.ResetInApp(code);
				}
			}
			catch (Exception)
			{
			}
		}

		/// <summary>
		/// Looks the product up by InAppCode. An empty code or an unknown code raises Failed. The
		/// raised status does not depend on what the validator returns.
		/// </summary>
		public void Find(string code, int quantity, string payload)
		{
			ResetEvent product = Enumerables.FirstOrDefault<ResetEvent>(this.products, v => v.InAppCode == code);
			if (!string.IsNullOrEmpty(code) && null != product)
			{
				this.purchaseValidator(product.ProductId, PriceTier.Purchased);
				int status = 200;
				SyncOptions options = new SyncOptions(code, payload);
				// Only the success path marks the options enabled; the failure path sends new
				// options left as constructed.
				options.IsEnabled = true;
				this.RaiseProgress((PurchaseStatus)status, options);
			}
			else
			{
				Log.Error(Strings.Wk(), Strings.WL(), new object[]
				{
					code
				});
				this.RaiseProgress(PurchaseStatus.Failed, new SyncOptions(code, payload));
			}
		}

		private void RaiseProgress(PurchaseStatus status, SyncOptions options)
		{
			if (null != this.Progress)
			{
				this.Progress(status, options);
			}
		}

		/// <summary>
		/// Only unregisters the handler; unlike Dispose, the handler and params references stay
		/// set.
		/// </summary>
		public void Start()
		{
			this.OnPaymentFinished(PaymentStepEvent.Started);
		}

		/// <summary>
		/// After this, methods that check unlockHandler do nothing, and IsPurchasePending and
		/// VerifyCode fail into their catch blocks.
		/// </summary>
		public void Dispose()
		{
			if (null != this.unlockHandler)
			{
				this.unlockHandler.Unregister();
			}
			this.unlockHandler = null;
			this.unlockParams = null;
			GC.SuppressFinalize(this);
		}

		public void RefreshInbox()
		{
			try
			{
				if (null != this.unlockHandler)
				{
					this.unlockHandler.ReadInbox();
				}
			}
			catch (Exception)
			{
			}
		}

		public void ShowPortal(SessionChangedEvent page)
		{
			if (null == this.unlockHandler)
			{
				return;
			}
			try
			{
				string url;
				// Only Main and Tertiary get their own paths; Secondary, BNp and any other value
				// take the default.
				switch (page)
				{
				case SessionChangedEvent.Main:
					url = this.unlockHandler.BuildSfrUrl(Strings.Wl(), null);
					break;
				case SessionChangedEvent.Tertiary:
					url = this.unlockHandler.BuildSfrUrl(Strings.WM(), null);
					break;
				default:
					url = this.unlockHandler.BuildSfrUrl(Strings.Wm(), null);
					break;
				}
				this.unlockHandler.ShowWebView(url);
			}
			catch (Exception)
			{
			}
		}

		/// <summary>
		/// Stores the id and queries its state. Unlocked completes the purchase and returns false,
		/// so true means Pending only. Any exception returns false.
		/// </summary>
		public bool IsPurchasePending(string extensionId)
		{
			UnlockState state;
			try
			{
				this.AssignExtensionId(extensionId);
				state = (UnlockState)this.unlockHandler.QueryInApp(extensionId);
			}
			catch (Exception)
			{
				return false;
			}
			if (UnlockState.Unlocked == state)
			{
				this.CompletePurchase(extensionId);
				return false;
			}
			return UnlockState.Pending == state;
		}

		/// <summary>
		/// The extension id is stored before the manager exists so UpdatePaymentStep can read it
		/// back. The caller's callback is added before OnPaymentFinished, so it runs before the
		/// handler is unregistered.
		/// </summary>
		public PixtelSmsPaymentManager StartPayment(string extensionId, Action<PaymentStepEvent> callback)
		{
			if (null == callback)
			{
				throw new ArgumentNullException(Strings.TB());
			}
			this.AssignExtensionId(extensionId);
			GameObject gameObject = new GameObject(Strings.WN());
			PixtelSmsPaymentManager pixtelSmsPaymentManager = gameObject.AddComponent<PixtelSmsPaymentManager>();
			pixtelSmsPaymentManager.Callback += callback;
			pixtelSmsPaymentManager.Callback += this.OnPaymentFinished;
			pixtelSmsPaymentManager.UpdateCallback += this.UpdatePaymentStep;
			gameObject.SetActive(true);
			return pixtelSmsPaymentManager;
		}

		/// <summary>
		/// The handler turns the code into a product Id. True only when that Id is positive and its
		/// in-app state is Unlocked, and then only after CompletePurchase has raised success.
		/// </summary>
		public bool VerifyCode(string smsCode)
		{
			int productId = 0;
			UnlockState state = UnlockState.None;
			string inAppCode = string.Empty;
			try
			{
				productId = this.unlockHandler.VerifyCode(smsCode);
				if (0 < productId)
				{
					inAppCode = Enumerables.First<ResetEvent>(this.products, v => v.Id == productId).InAppCode;
					state = (UnlockState)this.unlockHandler.QueryInApp(inAppCode);
				}
			}
			catch (Exception exception)
			{
				Log.Error(Strings.Wn(), Strings.WO(), new object[]
				{
					exception.Message
				});
			}
			if (0 < productId && UnlockState.Unlocked == state)
			{
				this.CompletePurchase(inAppCode);
				return true;
			}
			return false;
		}

		/// <summary>
		/// Calls to this method are dropped from builds where the DEBUG symbol is not defined.
		/// </summary>
		[System.Diagnostics.Conditional("DEBUG")]
		public void ResetUnlock()
		{
			if (null != this.unlockHandler)
			{
				this.unlockHandler.Reset();
			}
		}

		/// <summary>
		/// Errors are swallowed, for example when unlockParams is still null before Load.
		/// </summary>
		private void AssignExtensionId(string extensionId)
		{
			try
			{
				this.unlockParams.AssignExtensionId(extensionId);
			}
			catch (Exception)
			{
			}
		}

		/// <summary>
		/// Returns null on failure, and that null is then passed to the handler queries.
		/// </summary>
		private string GetExtensionId()
		{
			try
			{
				return this.unlockParams.GetExtensionId();
			}
			catch (Exception)
			{
				return null;
			}
		}

		/// <summary>
		/// Before Load this returns a fixed string; on a handler error it returns an empty string.
		/// </summary>
		private string FormatPrice(string code)
		{
			if (null == this.unlockHandler)
			{
				return Strings.Wo();
			}
			try
			{
				return this.unlockHandler.FormatPrice(code);
			}
			catch (Exception)
			{
			}
			return string.Empty;
		}

		/// <summary>
		/// On Started, when neither sent nor received is -1, the state decides the result: Unlocked
		/// completes, Pending waits, and None starts the in-app flow and returns Requested. Every
		/// other case re-queries the state. Example: state Pending with sent 1 and received 0
		/// returns Waiting; sent 0 returns Failed.
		/// </summary>
		private PaymentStepEvent UpdatePaymentStep(PaymentStepEvent step)
		{
			if (null == this.unlockHandler)
			{
				return PaymentStepEvent.Failed;
			}
			try
			{
				string extensionId = this.GetExtensionId();
				if (PaymentStepEvent.Started == step)
				{
					this.unlockHandler.ReadInbox();
					if (-1 != this.unlockHandler.IsInAppSent(extensionId) && -1 != this.unlockHandler.IsInAppReceived(extensionId))
					{
						switch ((UnlockState)this.unlockHandler.QueryInApp(extensionId))
						{
						case UnlockState.Unlocked:
							this.CompletePurchase(extensionId);
							return PaymentStepEvent.Completed;
						case UnlockState.Pending:
							return PaymentStepEvent.Pending;
						case UnlockState.None:
							this.unlockHandler.StartInApp(extensionId);
							return PaymentStepEvent.Requested;
						}
					}
				}
				UnlockState state = (UnlockState)this.unlockHandler.QueryInApp(extensionId);
				if (UnlockState.Unlocked == state)
				{
					this.CompletePurchase(extensionId);
					return PaymentStepEvent.Completed;
				}
				int sent = this.unlockHandler.IsInAppSent(extensionId);
				if (1 == sent)
				{
					int received = this.unlockHandler.IsInAppReceived(extensionId);
					if (1 == received)
					{
						state = (UnlockState)this.unlockHandler.QueryInApp(extensionId);
						if (UnlockState.Unlocked == state)
						{
							this.CompletePurchase(extensionId);
							return PaymentStepEvent.Completed;
						}
					}
					return PaymentStepEvent.Waiting;
				}
			}
			catch (Exception)
			{
			}
			// Reached when sent is not 1 or when any handler call threw.
			return PaymentStepEvent.Failed;
		}

		/// <summary>
		/// Subscribed to the payment manager's Callback and also called by Start.
		/// </summary>
		private void OnPaymentFinished(PaymentStepEvent step)
		{
			try
			{
				if (null != this.unlockHandler)
				{
					this.unlockHandler.Unregister();
				}
			}
			catch (Exception)
			{
			}
		}

		/// <summary>
		/// Ids are fixed at construction. Price can be set only inside the assembly and is filled
		/// in lazily through FormatPrice.
		/// </summary>
		public sealed class ResetEvent
		{
			public readonly int Id;

			public readonly string InAppCode;

			public readonly string ProductId;

			private string price;

			public string Price
			{
				get
				{
					return this.price;
				}
				internal set
				{
					this.price = value;
				}
			}

			public ResetEvent(int id, string inAppCode, string productId)
			{
				this.Id = id;
				this.InAppCode = inAppCode;
				this.ProductId = productId;
			}
		}

		public enum SessionChangedEvent : int
		{
			Main = 0,
			Secondary = 1,
			Tertiary = 2,
			BNp = 3
		}

		/// <summary>
		/// Started is the input that UpdatePaymentStep acts on; that method returns Failed,
		/// Completed, Waiting, Pending or Requested.
		/// </summary>
		public enum PaymentStepEvent : int
		{
			Started = 0,
			Failed = 1,
			Completed = 2,
			Waiting = 3,
			Pending = 4,
			Requested = 5,
			Cancelled = 6,
			BNT = 7,
			BNt = 8,
			BNU = 9,
			BNu = 10,
			BNv = 11
		}

		/// <summary>
		/// QueryInApp's int result is cast straight to this enum, so any other value matches no
		/// case in UpdatePaymentStep's switch.
		/// </summary>
		private enum UnlockState : int
		{
			Unlocked = 1,
			Pending = -1,
			None = -2
		}
	}
}
