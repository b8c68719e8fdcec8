namespace Sessions {
	using System;
	using System.Collections.Generic;
	using System.Net;
	using System.Text;
	using Algorithms;
	using Behaviors;
	using Messages;
	using Archive;
	using Logging;
	using App.Core;
	using Commands;
	using Configuration;
	using App.Threading;
	using App.Scenery;
	using App.Actions;
	using Handlers;
	using Text2;
	/// <summary>
	/// Service layer accessor object. This object is exposed via the
	/// use case service provider and allows access to services requiring
	/// use case provider registration. This object thereby functions
	/// as a bridge between the use cases memory cache and the services
	/// layer.
	/// </summary>
	public sealed class AccountSession : CacheBase, IDisposable
	{
		#region Private Member Variables

		private const string VERSION = "2.1";

		/// <summary>
		/// 5 sec retry window
		/// </summary>
		private const int RETRY_BASE_RATE = 5000;

		/// <summary>
		/// 5 min retry window
		/// </summary>
		private const int MAX_RETRY_TIME = 300000;

		/// <summary>
		/// Determines the base rate of growth between connectivity retries.
		/// </summary>
		private const float RETRY_RATE_MOD = 1.25f;

		#region Async Service Code Variables

		private readonly Serializer _json;
		private readonly ItemBuffer<string> _alerts = new ItemBuffer<string>();
		private readonly OperationGuard _lockGetSocialData = new OperationGuard();
		private readonly OperationGuard _lockAccountTokenToId = new OperationGuard();
		private readonly OperationGuard _lockLinkSocialAccount = new OperationGuard();
		private readonly OperationGuard _lockTopScores = new OperationGuard();
		private readonly OperationGuard _lockActivityFeed = new OperationGuard();
		private ApiCall _handleGetSocialData;
		private ApiCall _handleAccountTokenToId;
		private ApiCall _handleLinkSocialAccount;
		private ApiCall _handleTopScores;
		private ApiCall _handleActivityFeed;
		private string _lastAccountId;
		private volatile int _timeOutRetryCount = 0;
		private bool _hasSetupConnectionCheck = false;
		private bool _handlersRegistered = false;

		#endregion

		#region Core Service Code Variables

		private readonly Host _dispatcher;
		private readonly CallbackScheduler _runtime;
		private readonly HttpTransport _syncDataService;
		private readonly ApiClient _core;
		private readonly ClientOptions _systemProfile;
		private readonly TimedRetryPolicy _defaultRequestProvider;
		private readonly string _clientAppName;
		private readonly SettingsManager _repository;
		private Channel _syncService;

		#endregion

		#endregion

		#region Public Properties
		/// <summary>
		/// Returns null when the provider registered under _clientAppName is not an IAudioSource.
		/// </summary>
		internal IAudioSource FindAccount()
		{
			return this._dispatcher.a().A(this._clientAppName) as IAudioSource;
		}

		#endregion

		#region Internal Properties

		/// <summary>
		/// Gets reference to the core service layer communication object.
		/// </summary>
		/// <returns>Sync data service.</returns>
		internal Channel GetState()
		{
			return this._syncService;
		}

		private void SetState(Channel value)
		{
			this._syncService = value;
		}

		#endregion

		#region Constructors

		/// <summary>
		/// Initializes a new instance of the <see cref="T:Sessions.AccountSession"/> class.
		/// </summary>
		/// <param name="dispatcher">Dispatcher to use for communication.</param>
		/// <param name="clientAppName">The name used to look up the account provider.</param>
		/// <param name="runtime">Use case service runtime.</param>
		/// <param name="repository">Local data repository.</param>
		/// <param name="serviceUri">URI of the sync data service.</param>
		/// <param name="clientAppVersion">The application version sent to the service.</param>
		/// <param name="deviceInfo">Device info.</param>
		/// <param name="siteId">The site identifier.</param>
		/// <param name="deviceMac">The device MAC for this platform (if required).</param>
		public AccountSession(Host dispatcher, string clientAppName, CallbackScheduler runtime, SettingsManager repository, Uri serviceUri, string clientAppVersion, Core.ClientSettings deviceInfo, string siteId, string deviceMac = null)
		{
			// Escaped strings and sorted keys give every serialized request body a fixed key
			// order.
			this._json = new Serializer(new SerializerOptions()
			{
				EscapeStrings = true,
				SortKeys = true
			});
			this._dispatcher = dispatcher;
			this._clientAppName = clientAppName;
			this._runtime = runtime;
			this._repository = repository;

			if (this._repository != null)
			{
				// Subscribed here and removed in Dispose; AccountId and ContactId changes are
				// pushed into _systemProfile and the channel.
				this._repository.AddSettingChanged(this.h_RepositoryValueChanged);
			}
			
			// configure dispatching requests
			this._defaultRequestProvider = new TimedRetryPolicy(RETRY_BASE_RATE);
			this._defaultRequestProvider.a().Add(Messages2.Td(), clientAppVersion);
			this._defaultRequestProvider.a().Add(Messages2.TE(), Messages2.Te());

			// configure service location and contact information
			this._systemProfile = new ClientOptions()
			{
				HostName = deviceInfo.ApiKey,
				Region = siteId,
				SessionId = Guid.NewGuid().ToString(),
				UserId = deviceMac ?? string.Empty,
				VersionCode = deviceInfo.Port,
				VersionName = deviceInfo.Host
			};

			// Each object needs the one built before it. SetState must also come before the
			// dispatcher registration below, which reads GetState().
			this._syncDataService = new HttpTransport(this._defaultRequestProvider, serviceUri);
			this._core = new ApiClient(this._syncDataService, this._systemProfile, this._json);
			this.SetState(new Channel(this._core));
			this._dispatcher.a().A(this.GetState());
			
			// register core event handlers
			this._dispatcher.A().A(EventKey<FlagMessage>.BCc, new FlagHandler(this));
			this._dispatcher.A().A(EventKey<SelectionMessage>.BCc, new SelectionHandler(this));
		}

		#endregion

		#region Public Methods

		/// <summary>
		/// Reset anonymous access request configuration for client remapping.
		/// </summary>
		/// <param name="siteId">Site identifier.</param>
		public void SetDeviceId(string siteId)
		{
			// The parameter named siteId goes into SessionId and replaces the GUID made in the
			// constructor; it does not change Region.
			this._systemProfile.SessionId = siteId;
		}
		
		/// <summary>
		/// Forcibly sets the user identifier and contact identifier, typically this is only done for
		/// second instance validation. If the user token is different from the current cached value,
		/// the account identifier will be changed notifying the system of potential profile conflicts.
		/// </summary>
		/// <param name="accountToken">Account token.</param>
		/// <param name="contactId">Contact identifier.</param>
		/// <param name="countryCode">Country code.</param>
		internal void SaveAccountContext(string accountToken = null, string contactId = null, string countryCode = null)
		{
			// Each value is stored only when non-empty, so null or empty arguments leave the
			// current settings as they are.
			if (!string.IsNullOrEmpty(accountToken))
			{
				// AppId is updated even without a repository. Repository values are only set as
				// pending here, and one RequestFlush follows for all three.
				this._systemProfile.AppId = accountToken;

				if (this._repository != null)
				{
					this._repository.SetPendingValue(Life.Model.Setting.AccountId, accountToken);
				}
			}

			if (!string.IsNullOrEmpty(contactId))
			{
				if (this._repository != null)
				{
					this._repository.SetPendingValue(Life.Model.Setting.ContactId, contactId);
				}
			}

			if (!string.IsNullOrEmpty(countryCode))
			{
				if (this._repository != null)
				{
					this._repository.SetPendingValue(Life.Model.Setting.GeoCountryCode, countryCode);
				}
			}

			// A flush is requested even when every argument was empty.
			if (this._repository != null)
			{
				this._repository.RequestFlush();
			}
		}

		/// <summary>
		/// Raises the repository value changed event and applies the change to the service channel.
		/// </summary>
		/// <param name="key">The changed application setting.</param>
		/// <param name="value">The new application setting value.</param>
		private void h_RepositoryValueChanged(Life.Model.Setting key, object value)
		{
			if (key == Life.Model.Setting.AccountId)
			{
				string tokenValue = this._repository.GetValue(key) as string;
				string newIdValue = value as string;

				// With no stored value, AppId is left unchanged and no PaymentEvent is raised,
				// even if the event carries a new value.
				if (!string.IsNullOrEmpty(tokenValue))
				{
					this._systemProfile.AppId = tokenValue;

					// The comparison ignores case, so "ABC" and "abc" count as the same account
					// and raise nothing.
					if (!string.IsNullOrEmpty(newIdValue) && !string.IsNullOrEmpty(tokenValue) && string.Compare(newIdValue, tokenValue, true) != 0)
					{
						// the account id is different
						this.GetState().Handle(new PaymentEvent() { Paid = newIdValue });
					}
				}
			}
			else if (key == Life.Model.Setting.ContactId)
			{
				// ContactId changes are forwarded to the channel even when the stored value is
				// null.
				this.GetState().A(this._repository.GetValue(key) as string);
			}
		}

		/// <summary>
		/// Gets the current service provider configuration information.
		/// </summary>
		/// <returns>Current service provider configuration information.</returns>
		public ClientOptions GetSessionInfo()
		{
			return this._systemProfile;
		}

		/// <summary>
		/// Releases all resources used by this service.
		/// </summary>
		public void Dispose()
		{
			if (this._repository != null)
			{
				this._repository.RemoveSettingChanged(this.h_RepositoryValueChanged);
			}

			//  cleanup use case application events registered
			this._dispatcher.A().A(new string[] {
				EventKey<FlagMessage>.BCc,
				EventKey<SelectionMessage>.BCc
			});

			// Everything below was registered by a successful TryActivate, so it is only undone
			// when that happened.
			if (this._hasSetupConnectionCheck)
			{
				// m_CancelDispatch skips null handles, so slots with no request in flight are
				// passed over.
				this.m_CancelDispatch(this._handleGetSocialData);
				this.m_CancelDispatch(this._handleAccountTokenToId);
				this.m_CancelDispatch(this._handleLinkSocialAccount);
				this.m_CancelDispatch(this._handleTopScores);
				this.m_CancelDispatch(this._handleActivityFeed);

				if (this._handlersRegistered)
				{
					// Unscheduled only if StartPolling actually scheduled the periodic update.
					this._runtime.Unschedule(this.h_UpdateContinous);
				}

				//  cleanup use case application events registered
				this._dispatcher.A().A(new string[] {
					EventKey<PayloadMessage>.BCc,
					EventKey<NameMessage>.BCc,
					EventKey<ScaleMessage>.BCc,
					EventKey<LookupMessage>.BCc,
					EventKey<DetailsMessage>.BCc,
					EventKey<SaveMessage>.BCc,
					EventKey<RangeMessage>.BCc,
					EventKey<ReadStateMessage>.BCc,
					EventKey<ConnectMessage>.BCc
				});
				
				this._dispatcher.a().a<Channel>();
			}
		}
		#endregion

		#region Internal Methods


		#region Session Management
		
		/// <summary>
		/// Fetches the current accounts unique id value.
		/// </summary>
		/// <returns>The user identifier if avaialble, <c>null</c> otherwise.</returns>
		private string m_FetchAccountIdFromTransport()
		{
			// Stays null when the request or parsing fails, after backing off, and also when the
			// value under the key is not a string.
			string accountId = null;

			try
			{
				ShutdownEvent dataSet = new ShutdownEvent();
				ApiResponse response = this._core.Send(dataSet.GetName(), dataSet);
				string returnString = response.C();

				// process data
				Section results = this._json.ReadSection(returnString, null);
				accountId = results[Messages2.TF()] as string;
			}
			catch (Exception)
			{
				m_DoConnectionBackOff();
			}

			return accountId;
		}

		/// <summary>
		/// Pings the server and determines if a session is active with the client.
		/// </summary>
		/// <returns><c>true</c>, if account was pinged, <c>false</c> otherwise.</returns>
		internal bool TryActivate()
		{
			string accountId = null;

			// A stored AccountId wins; the transport is only asked when none is stored.
			if (this._repository != null)
			{
				accountId = this._repository.GetValue(Life.Model.Setting.AccountId) as string;
			}

			if (string.IsNullOrEmpty(accountId))
			{
				accountId = this.m_FetchAccountIdFromTransport();
			}

			// Runs whether or not an id was found.
			this.m_RetryConnection();

			bool result = !string.IsNullOrEmpty(accountId);

			if (result)
			{
				this._systemProfile.AppId = accountId;

				if (this._repository != null)
				{
					this.GetState().A(this._repository.GetValue(Life.Model.Setting.ContactId) as string);	// important to set this before AccountId since the event is dispraceted locally

					this._repository.SetValue(Life.Model.Setting.AccountId, accountId);
					this._repository.PersistAll();
				}

				// Dispose only undoes the registrations below when this flag is set. Each
				// successful call registers the nine handlers again.
				this._hasSetupConnectionCheck = true;

				// register core event handlers
				this._dispatcher.A().A(EventKey<PayloadMessage>.BCc, new PayloadHandler(this));
				this._dispatcher.A().A(EventKey<NameMessage>.BCc, new NameHandler(this));
				this._dispatcher.A().A(EventKey<ScaleMessage>.BCc, new ScaleHandler(this));
				this._dispatcher.A().A(EventKey<LookupMessage>.BCc, new LookupHandler(this));
				this._dispatcher.A().A(EventKey<DetailsMessage>.BCc, new LookupHandler(this));
				this._dispatcher.A().A(EventKey<SaveMessage>.BCc, new ConnectHandler(this));
				this._dispatcher.A().A(EventKey<ReadStateMessage>.BCc, new ConnectHandler(this));
				this._dispatcher.A().A(EventKey<RangeMessage>.BCc, new RangeHandler(this));
				this._dispatcher.A().A(EventKey<ConnectMessage>.BCc, new ConnectHandler(this));
			}

			// Returns the flag, not result: after one success, a later call that finds no id still
			// returns true.
			return this._hasSetupConnectionCheck;
		}

		#endregion

		#region Account Workflows

		/// <summary>
		/// Fetches account unique identifier from the specified account token.
		/// </summary>
		/// <param name="accountToken">The account token received from a previous call by the client.</param>
		/// <returns>The account identifier.</returns>
		internal string FetchContactId(string accountToken)
		{
			// Only null is rejected; an empty token is still sent.
			if (accountToken == null)
			{
				throw new ArgumentNullException(Messages2.Tf());
			}

			string accountId = null;

			try
			{
				// execute request and handle response
				PackageEvent dataSet = new PackageEvent()
				{
					Package = accountToken
				};

				ApiResponse response = this._core.Send(dataSet.GetName(), dataSet);
				Section results = this._json.ReadSection(response.C(), null);

				accountId = results[Messages2.TG()] as string;
			}
			catch (Exception)
			{
				m_DoConnectionBackOff();
			}

			return accountId;
		}

		/// <summary>
		/// Automatically migrates anonymous account with given contact and account information.
		/// Account information signifies the credentials used for the anonymous account and the
		/// actual credentials acquired for the new user.
		/// </summary>
		/// <returns>A configured migration result.</returns>
		/// <param name="contactFirstName">Contact information.</param>
		/// <param name="anonymousAccountToken">The account token received from a previous call by the client.</param>
		/// <param name="accountId">Account information.</param>
		internal SyncOptions LoadAccountDetails(string accountId, string contactFirstName, string anonymousAccountToken)
		{
			if (accountId == null)
			{
				throw new ArgumentNullException(Messages2.Qj());
			}

			// The result is filled from the arguments first, so a failed request still returns
			// them with every flag and value left at its default.
			SyncOptions result = new SyncOptions();
			result.RefreshToken = accountId;
			result.Scope = anonymousAccountToken;
			result.Endpoint = contactFirstName;

			try
			{
				// execute request and handle response
				SignatureEvent dataSet = new SignatureEvent()
				{
					PayloadData = Convert.ToBase64String(Encoding.UTF8.GetBytes(accountId)),
					Signature = anonymousAccountToken
				};

				ApiResponse response = this._core.Send(dataSet.GetName(), dataSet);
				string requestString = response.C();
				Section results = this._json.ReadSection(requestString, null);

				// This key is read without a ContainsKey check; Convert.ToBoolean turns null into
				// false. Any conversion failure below jumps to the catch, so fields after the
				// failing key stay unset.
				if (Convert.ToBoolean(results[Messages2.gF()]))
				{
					result.IsEnabled = true;
				}

				if (results.ContainsKey(Messages2.Tg()) && Convert.ToBoolean(results[Messages2.Tg()]))
				{
					result.IsReadOnly = true;
				}

				if (results.ContainsKey(Messages2.TH()))
				{
					result.ClientSecret = results[Messages2.TH()] as string;
				}

				if (results.ContainsKey(Messages2.Th()))
				{
					result.AccessToken = results[Messages2.Th()] as string;
				}

				if (results.ContainsKey(Messages2.TI()))
				{
					result.RemotePath = results[Messages2.TI()] as string;
				}

				if (results.ContainsKey(Messages2.Ti()))
				{
					// Convert.ToInt64 accepts any numeric JSON value, e.g. 1024.0 gives 1024; a
					// non-numeric string throws.
					result.MaxBytes = Convert.ToInt64(results[Messages2.Ti()]);
				}

				if (results.ContainsKey(Messages2.TJ()))
				{
					result.ClientId = results[Messages2.TJ()] as string;
				}

				if (results.ContainsKey(Messages2.Tj()))
				{
					result.MinBytes = Convert.ToInt64(results[Messages2.Tj()]);
				}
			}
			catch (Exception)
			{
				m_DoConnectionBackOff();
			}

			return result;
		}

		#endregion

		#region Social Services

		/// <summary>
		/// Determines if the given token has been connected to a social account.
		/// </summary>
		/// <returns>Connected, Disconnected, or Unknown depending on the suceess of the connection attempt.</returns>
		/// <param name="socialAccountToken">Social account token.</param>
		internal EventKind ResolveAccountStatus(out string socialAccountToken)
		{
			socialAccountToken = null;
			// Three outcomes: nt with the token when one comes back, nY on any exception, and nx
			// otherwise.
			EventKind result = EventKind.nx;

			try
			{
				// execute request and handle response
				StartupEvent dataSet = new StartupEvent();

				ApiResponse response = this._core.Send(dataSet.GetName(), dataSet);

				// When E() is true the body is not read and the result stays nx.
				if (!response.E())
				{
					string accountLinkResponse = response.C();
					Section accountData = this._json.ReadSection(accountLinkResponse, null);
					string td = accountData[Messages2.gS()] as string;

					if (!string.IsNullOrEmpty(td))
					{
						result = EventKind.nt;
						socialAccountToken = td;
					}
				}
			}
			catch (Exception)
			{
				result = EventKind.nY;
				m_DoConnectionBackOff();
			}

			return result;
		}

		/// <summary>
		/// Return the associated social account for the specified token.
		/// </summary>
		/// <param name="socialAccountToken">Social account token.</param>
		internal void SubmitVerificationCode(string socialAccountToken)
		{
			if (socialAccountToken == null)
			{
				throw new ArgumentNullException(Messages2.gS());
			}

			// Upper-casing comes first, so the length check, the request and the reply all use the
			// upper-case form.
			socialAccountToken = socialAccountToken.ToUpperInvariant();

			// Codes shorter than 8 characters, e.g. "ABC1234", are refused locally with nv and no
			// request.
			if (socialAccountToken.Length < 8)
			{
				this.GetState().ReplyText(EventKind.nv, socialAccountToken);
				return;
			}

			// Only one lookup runs at a time. A second call while one is pending gets nv at once
			// instead of waiting.
			if (!_lockAccountTokenToId.A())
			{
				this.GetState().ReplyText(EventKind.nv, socialAccountToken);
				return;
			}

			// execute request and handle response
			try
			{
				ErrorCodeEvent dataSet = new ErrorCodeEvent()
				{
					Code = socialAccountToken
				};

				// Kept for the reply in m_UpdateAccountTokenToId. The guard above keeps it from
				// being overwritten while a request is pending.
				this._lastAccountId = socialAccountToken;
				this._handleAccountTokenToId = this._core.SendWithCallback(dataSet.GetName(), dataSet, this.m_UpdateAccountTokenToId);
			}
			catch (Exception)
			{
				m_DoConnectionBackOff();
				// Releases the guard before rethrowing so later calls are not refused.
				this._lockAccountTokenToId.a();
				throw;
			}
		}

		/// <summary>
		/// Handles the response of a token to id request.
		/// </summary>
		/// <param name="args">Trigger action.</param>
		private void m_UpdateAccountTokenToId(ApiResult args)
		{
			// Stays nv unless at least one NodeCode in the response was not already known, so a
			// reply with only known entries reports nv.
			EventKind result = EventKind.nv;
			string requestString = string.Empty;

			try
			{
				if (!args.Cancelled && args.A().A() && !args.A().E())
				{
					requestString = args.A().C();

					List<TimingInfo> accounts = this._json.DeserializeTyped<List<TimingInfo>>(requestString, null);

					// _alerts is shared with h_GetSocialData. Both check and add under this lock,
					// so each NodeCode is tracked once.
					lock (_alerts)
					{
						foreach (TimingInfo item in accounts)
						{
							if (!_alerts.Contains(item.NodeCode))
							{
								_alerts.Add(item.NodeCode);

								//	track event for analytics reporting
								if (this.FindAccount().GetMixer() != null)
								{
									this.FindAccount().GetMixer().Store(Messages2.TK(), item.TraceCategory, item.TraceId);
									this._dispatcher.A().A(new TryLockCommand() { Key = Messages2.TK() });
								}

								result = EventKind.nt;
							}
						}
					}
				}
			}
			catch (Exception ex)
			{
				// front-end processing error - convert to connection error until revised from service
				this.m_DoConnectionBackOff();
				// requestString is still empty when the failure came before the body was read.
				Log.Error(Messages2.Tk(), Messages2.TL(), new object[] { requestString, ex });
			}
			finally
			{
				// The guard is released before the reply, so a reply handler can submit the next
				// code at once.
				this._handleAccountTokenToId = null;
				this._lockAccountTokenToId.a();
				this.GetState().ReplyText(result, _lastAccountId);
			}
		}

		/// <summary>
		/// Starts polling for social data.
		/// </summary>
		/// <param name="updatePeriodSec">Update interval, if supplied indicates to start continous polling. Otherwise a one time update.</param>
		internal void StartPolling(float? updatePeriodSec)
		{
			// With a period, the update is scheduled only once; later calls change nothing,
			// whatever their period. Without a period, a single update runs now.
			if (updatePeriodSec != null)
			{
				// register social dispatchers
				if (!this._handlersRegistered)
				{
					this._runtime.Schedule(this.h_UpdateContinous, updatePeriodSec.Value, 0f, 0);
					this._handlersRegistered = true;
				}
			}
			else
			{
				// Still subject to _lockGetSocialData, so it does nothing while a poll is pending.
				this.h_UpdateContinous(0f);
			}
		}

		/// <summary>
		/// Updates the social data immediately.
		/// </summary>
		/// <param name="elapsed">Elapsed time.</param>
		private void h_UpdateContinous(float elapsed)
		{
			// A tick that finds the previous request still pending is skipped, not queued.
			if (!this._lockGetSocialData.A())
			{
				return;
			}

			this._handleGetSocialData = this._core.SendWithCallbackOnly(new SessionEndEvent().GetName(), this.h_GetSocialData);
		}

		/// <summary>
		/// Request has responded.
		/// </summary>
		/// <param name="args">The response arguments.</param>
		private void h_GetSocialData(ApiResult args)
		{
			string requestString = string.Empty;

			try
			{
				if (!args.Cancelled && args.A().A() && args.A().d())
				{
					requestString = args.A().C();

					List<TimingInfo> updates = this._json.DeserializeTyped<List<TimingInfo>>(requestString, null);

					// Same lock and de-duplication as in m_UpdateAccountTokenToId.
					lock (_alerts)
					{
						foreach (TimingInfo item in updates)
						{
							if (!_alerts.Contains(item.NodeCode))
							{
								_alerts.Add(item.NodeCode);

								//	track event for analytics reporting
								this.FindAccount().GetMixer().Store(Messages2.Tl(), item.TraceCategory, item.TraceId);
								this._dispatcher.A().A(new TryLockCommand() { Key = Messages2.Tl(), Timeout = item.ExpiryTicks, AutoRelease = true });
							}
						}
					}
				}
			}
			catch (Exception ex)
			{
				// front-end processing error - convert to connection error until revised from service
				this.m_DoConnectionBackOff();
				Log.Error(Messages2.TM(), Messages2.TL(), new object[] { requestString, ex });
			}
			finally
			{
				this._handleGetSocialData = null;
				this._lockGetSocialData.a();
			}
		}

		/// <summary>
		/// Requests to link a social account to an existing account.
		/// </summary>
		/// <param name="args">The trigger args.</param>
		internal void SendLink(AdvertisingEvent args)
		{
			// A link request made while another is pending is dropped without any reply.
			if (!this._lockLinkSocialAccount.A())
			{
				return;
			}

			// execute request and handle response
			try
			{
				// Overwrites the caller's Language with the Region given at construction.
				args.Language = this._systemProfile.Region;
				this._handleLinkSocialAccount = this._core.SendWithCallback(args.GetName(), args, this.m_LinkSocialAccountResponse);
			}
			catch
			{
				m_DoConnectionBackOff();
				this._lockLinkSocialAccount.a();
				throw;
			}
		}

		/// <summary>
		/// Update request results for social account linkup.
		/// </summary>
		/// <param name="args">Event arguments for the server response.</param>
		private void m_LinkSocialAccountResponse(ApiResult args)
		{
			EventKind result = EventKind.nv;
			ConnectionInfo outDataSet = null;
			string requestString = string.Empty;

			try
			{
				if (!args.Cancelled && args.A().A() && args.A().d())
				{
					args.a();

					requestString = args.A().C();

					outDataSet = this._json.DeserializeTyped<ConnectionInfo>(requestString, null);

					// A null token leaves AppId alone; only non-empty contact and country values
					// are stored.
					this.SaveAccountContext(null, outDataSet.ClientId, outDataSet.CountryCode);
					result = EventKind.nt;
				}
			}
			catch (Exception ex)
			{
				// front-end processing error - convert to connection error until revised from service
				this.m_DoConnectionBackOff();
				Log.Error(Messages2.Tm(), Messages2.TL(), new object[] { requestString, ex });
			}
			finally
			{
				this._handleLinkSocialAccount = null;
				this._lockLinkSocialAccount.a();
				// outDataSet is null whenever result is nv.
				this.GetState().ReplyOptions(result, outDataSet);
			}
		}

		/// <summary>
		/// Requests informational about the given users connected social networks.
		/// </summary>
		/// <param name="accountId">Account identifier.</param>
		/// <param name="accessToken">Social account access token.</param>
		/// <param name="serviceId">Social account id.</param>
		internal void SendSocialConnect(string accountId, string accessToken, string serviceId)
		{
			// Calls made while a request is pending are dropped without a reply.
			if (!_lockTopScores.A())
			{
				return;
			}
			try
			{
				// Sends unless the token is empty and serviceId equals Messages2.TN(); other
				// service ids are sent even with an empty token.
				if (!string.IsNullOrEmpty(accessToken) || serviceId != Messages2.TN())
				{
					AuthRequestEvent dataSet = new AuthRequestEvent()
					{
						Action = serviceId,
						Token = accessToken,
						Network = accountId
					};

					this._handleTopScores = this._core.SendWithCallback(dataSet.GetName(), dataSet, this.h_TopScoresResponse);
				}
				else
				{
					// The guard is released before the reply so a reply handler may call again.
					this._lockTopScores.a();

					this.GetState().ReplyDescriptor(EventKind.nv, (ResponseInfo)null);
				}
			}
			catch
			{
				m_DoConnectionBackOff();
				this._lockTopScores.a();
				throw;
			}
		}

		/// <summary>
		/// Update request results for the social network connection query.
		/// </summary>
		/// <param name="args">Request arguments.</param>
		private void h_TopScoresResponse(ApiResult args)
		{
			// Stays nX for a failed request, a non-OK status other than Conflict, or an OK reply
			// with Success false.
			EventKind result = EventKind.nX;
			ResponseInfo outSet = null;
			string requestString = string.Empty;

			try
			{
				if (!args.Cancelled && args.A().A() && args.A().d())
				{
					args.a();

					requestString = args.A().C();

					outSet = this._json.DeserializeTyped<ResponseInfo>(requestString, null);

					string network = outSet.Network;
					// The body is parsed before the status is checked, so an unparsable Conflict
					// body lands in the catch.
					HttpStatusCode statusCode = args.A().B();

					if (statusCode != HttpStatusCode.OK)
					{
						if (statusCode == HttpStatusCode.Conflict)
						{
							this._dispatcher.A().A(new Core.ConflictMessage() { conflictKey = network });
							result = EventKind.nw;
						}
					}
					else
					{
						string appId = outSet.AppId;
						bool connected = Messages2.TN() == outSet.Action;

						if (outSet.Success)
						{
							if (connected)
							{
								// nu when there is no repository or the returned AppId differs
								// from ours; nU when it matches.
								if (this._repository == null || this._systemProfile.AppId != appId)
								{
									result = EventKind.nu;
								}
								else
								{
									result = EventKind.nU;
								}
							}
							else
							{
								// A successful reply whose Action is not Messages2.TN() also
								// raises a ConflictMessage for the network.
								result = EventKind.nV;
								this._dispatcher.A().A(new Core.ConflictMessage() { conflictKey = network });
							}

							if (this._repository != null)
							{
								// Only the two networks matched below update a setting; any other
								// network changes nothing stored.
								if (network == ConfigKeys.regionKey)
								{
									this._repository.SetPendingValue(Life.Model.Setting.SocialFacebookConnected, connected);
									this._repository.RequestFlush();
								}
								else if (network == ConfigKeys.buildKey)
								{
									this._repository.SetPendingValue(Life.Model.Setting.SocialGooglePlusConnected, connected);
									this._repository.RequestFlush();
								}
							}
						}
					}
				}
			}
			catch (Exception ex)
			{
				// front-end processing error - convert to connection error until revised from service
				this.m_DoConnectionBackOff();
				Log.Error(Messages2.Tn(), Messages2.TL(), new object[] { requestString, ex });
			}
			finally
			{
				this._handleTopScores = null;
				this._lockTopScores.a();
				this.GetState().ReplyDescriptor(result, outSet);
			}
		}

		/// <summary>
		/// Requests activity feed information for given app.
		/// </summary>
		/// <param name="limit">Maximum number of entries.</param>
		/// <param name="offset">Offset of the first entry.</param>
		internal void RequestStatus(int limit = 0, int offset = 0)
		{
			if (!this._lockActivityFeed.A())
			{
				return;
			}

			// execute request and handle response
			try
			{
				// limit and offset are sent as given, including their 0 defaults.
				PagingEvent dataSet = new PagingEvent()
				{
					Limit = limit,
					Offset = offset
				};

				this._handleActivityFeed = this._core.SendWithCallback(dataSet.GetName(), dataSet, this.m_GetActivityFeed);
			}
			catch
			{
				m_DoConnectionBackOff();
				this._lockActivityFeed.a();
				throw;
			}
		}

		/// <summary>
		/// Return network data for feed.
		/// </summary>
		/// <param name="args">Request arguments.</param>
		private void m_GetActivityFeed(ApiResult args)
		{
			EventKind result = EventKind.nv;
			ICollection<NetworkInfo> outCollection = null;
			string requestString = string.Empty;

			try
			{
				if (!args.Cancelled && args.A().A() && args.A().d())
				{
					args.a();

					requestString = args.A().C();

					// The list is handed out read-only; outCollection stays null unless result is
					// nt.
					outCollection = this._json.DeserializeTyped<List<NetworkInfo>>(requestString, null).AsReadOnly();

					result = EventKind.nt;
				}
			}
			catch (Exception ex)
			{
				// front-end processing error - convert to connection error until revised from service
				this.m_DoConnectionBackOff();
				Log.Error(Messages2.TO(), Messages2.TL(), new object[] { requestString, ex });
			}
			finally
			{
				this._handleActivityFeed = null;
				this._lockActivityFeed.a();
				this.GetState().ReplyEntries(result, outCollection);
			}
		}

		#endregion

		#endregion

		#region Private Methods

		#region Async Service Code Methods

		/// <summary>
		/// Unbinds an event handler from an active dispatch.
		/// </summary>
		/// <param name="args">Dispatch to unregister.</param>
		private void m_CancelDispatch(ApiCall args)
		{
			// Each callback nulls its handle in its finally, so null means nothing to cancel.
			if (args != null)
			{
				args.B();
			}
		}

		/// <summary>
		/// Implement backoff strategy when retries are frequent.
		/// </summary>
		private void m_DoConnectionBackOff()
		{
			// Once the value reaches MAX_RETRY_TIME it is left alone and the counter stops
			// growing.
			if (this._defaultRequestProvider.A() < MAX_RETRY_TIME)
			{
				float backOffRate = RETRY_BASE_RATE;
				// Each failure adds 6250 ms (5000 × 1.25 × count): 6250, 12500, 18750 ms and so
				// on, capped at 300000 ms from the 48th failure on.
				this._defaultRequestProvider.A(Math.Min((int)(backOffRate * (++this._timeOutRetryCount * RETRY_RATE_MOD)), MAX_RETRY_TIME));
			}
		}

		/// <summary>
		/// Reset connection.
		/// </summary>
		private void m_RetryConnection()
		{
			// Back to the base rate, so m_DoConnectionBackOff starts over from the first step.
			this._timeOutRetryCount = 0;
			this._defaultRequestProvider.A(RETRY_BASE_RATE);
		}

		#endregion

		#endregion
	}
}
