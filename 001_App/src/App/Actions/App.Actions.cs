/*
 * Two player controllers and the profile record they return. FacebookSession attaches handlers to
 * a shared FacebookManager and keeps one pending callback for login and one for dialogs, which
 * those handlers call when the plugin reports back. Its profile lookups go through ProfileFetcher,
 * which checks a static cache, requests the profile, may download a picture, and caches only
 * successful results. DeviceLoginSession supports only login: a prompt dialog collects a code,
 * then the code and the device identifier are sent over HTTP and a value from the reply is passed
 * to the caller. LoginResult holds the profile fields, which only this assembly can set.
 */
namespace App.Actions {

	using System;
	using System.Collections.Generic;
	using Prime31;
	using Behaviors;
	using Common2;
	using Configuration;
	using FacebookIntegration;
	using Hud;
	using Logging;
	using App.Core;
	using App.Threading;
	using Text2;

	public sealed class FacebookSession : IPlayerController {
		private readonly Serializer serializer = new Serializer (null);
		private FacebookManager manager;
		private Action<Severity, string> loginCallback;
		private Action<Severity> dialogCallback;
		private readonly string applicationId;
		private readonly string defaultDescription;
		private readonly string defaultNote;
		private readonly string defaultCaption;
		private readonly bool option;

		public FacebookSession (string appId, string description, string note, string caption, bool flag) {
			applicationId = appId;
			defaultDescription = description;
			defaultNote = note;
			defaultCaption = caption;
			option = flag;

			// The handlers must be attached here, before Subscribe or DispatchTo can start a
			// request whose result arrives through them.
			Initialize ();


		}

		/// <summary>
		/// Handlers are attached to the pooled manager first, then the plugin is initialised with
		/// that same manager.
		/// </summary>
		private void Initialize () {
			manager = SharedComponentPool.GetInstance ().GetComponent<FacebookManager> ();
			manager.dialogCompletedWithUrlEvent += OnDialogCompleted;

			manager.dialogFailedEvent += OnDialogFailed;

			manager.sessionOpenedEvent += OnSessionOpened;

			manager.loginFailedEvent += OnLoginFailed;

			FacebookAndroid.init (manager, false);
			FacebookAndroid.setSessionLoginBehavior (FacebookSessionLoginBehavior.SSO_WITH_FALLBACK);

		}

		public bool IsReady () {
			return true;
		}

		public string GetState () {
			return ConfigKeys.regionKey;
		}

		public bool Pause () {
			return FacebookAndroid.isSessionValid ();
		}

		public bool Resume () {
			return false;
		}


		/// <summary>
		/// Only the latest callback is kept. The outcome arrives later through OnSessionOpened or
		/// OnLoginFailed.
		/// </summary>
		public void Subscribe (Action<Severity, string> callback) {
			loginCallback = callback;
			FacebookAndroid.loginWithReadPermissions (new String[]{
				Messages2.WP ()
			});
		}

		/// <summary>
		/// Title and summary are required and throw before any request is sent. Null description,
		/// note or caption fall back to the constructor defaults; for example, a null note posts
		/// defaultNote. ResultRelay carries the callback to the request's completion.
		/// </summary>
		public void Dispatch (Action<Severity> callback, LocalizedStrings strings) {
			ResultRelay relay = new ResultRelay ();
			relay.callback = callback;
			if (strings.title == null) {
				throw new ArgumentException (Messages2.Wp ());
			}
			if (strings.summary == null) {
				throw new ArgumentException (Messages2.WQ ());
			}
			FacebookRestClient.GetInstance ().PostFiveFields (strings.title, strings.description ?? defaultDescription, strings.summary, strings.note ?? defaultNote, strings.caption ?? defaultCaption, relay.Relay);
		}

		/// <summary>
		/// The dialog's outcome reaches the callback through OnDialogCompleted or OnDialogFailed. A
		/// later call replaces the stored callback.
		/// </summary>
		public void DispatchTo (Action<Severity> callback, LocalizedText text) {
			Dictionary<string, string> parameters = new Dictionary<string, string> () {
				{ Messages2.hu (), text.secondary },
				{ Messages2.ht (), text.primary }
			};
			dialogCallback = callback;
			FacebookAndroid.showDialog (Messages2.Wq (), parameters);

		}

		/// <summary>
		/// The fetcher's constructor does all the work, and the OnProfileLoaded delegate it hands
		/// to the request references the instance.
		/// </summary>
		public void Execute (Action<Severity, IPlayerInfo> callback, string path, CallbackContext context) {

			new ProfileFetcher (serializer, callback, path, context);

		}


		/// <summary>
		/// Any exception from logout is discarded, so Stop does not throw.
		/// </summary>
		public void Stop () {
			try {
				FacebookAndroid.logout ();

			} catch {

			}
		}


		private void OnDialogCompleted (string url) {
			if (null != dialogCallback) {
				dialogCallback (Severity.of);
			}
		}

		private void OnDialogFailed (P31Error error) {
			if (null != dialogCallback) {
				dialogCallback (Severity.og);
			}
		}

		private void OnSessionOpened () {
			if (null != loginCallback) {
				loginCallback (Severity.of, FacebookRestClient.GetInstance ().AccessToken);
			}
		}

		/// <summary>
		/// Failure still passes whatever access token the rest client holds at that moment.
		/// </summary>
		private void OnLoginFailed (P31Error error) {
			if (null != loginCallback) {
				loginCallback (Severity.og, FacebookRestClient.GetInstance ().AccessToken);
			}
		}



		/// <summary>
		/// The hash combines the path and the two context values, and equality depends only on the
		/// stored hash.
		/// </summary>
		private sealed class RequestKey {
			private int hash;

			public RequestKey (string path, CallbackContext context) {
				hash = TypeUtil.A (new object[] { path, context.A (), context.a () });
			}

			public override int GetHashCode () {
				return hash;
			}

			public override bool Equals (Object other) {
				RequestKey key = other as RequestKey;
				return (null != key) ? hash.Equals (key.hash) : hash.Equals (other);
			}
		}

		private sealed class ProfileFetcher {


			private readonly Action<Severity, IPlayerInfo> callback;
			private readonly string path;
			private readonly CallbackContext context;
			private readonly Serializer serializer;
			private readonly RequestKey key;
			private LoginResult result;
			/// <summary>
			/// Static, so it is shared by every fetcher and session for the life of the process.
			/// Only successful results are written to it.
			/// </summary>
			private static readonly Dictionary<RequestKey, IPlayerInfo> cache = new Dictionary<RequestKey, IPlayerInfo> ();

			public ProfileFetcher (Serializer serializer, Action<Severity, IPlayerInfo> callback, string path, CallbackContext context) {

				key = new RequestKey (path, context);
				IPlayerInfo cached;

				// On a hit the callback runs synchronously inside this constructor and no request
				// is made.
				if (cache.TryGetValue (key, out cached)) {


					callback (Severity.of, cached);

				} else {
					this.callback = callback;
					this.path = path;
					this.context = context;
					this.serializer = serializer;
					FacebookRestClient.GetInstance ().@get (path, OnProfileLoaded);
				}

			}



			private void OnProfileLoaded (string error, object data) {

				bool succeeded = string.IsNullOrEmpty (error);
				Severity severity = succeeded ? Severity.of : Severity.og;
				LoginResult profile = new LoginResult ();
				// The tag is set before the success check, so even a failed result carries it.
				profile.SetTag (ConfigKeys.regionKey);
				// A failed request brings no profile to read: the callback gets an empty one.
				if (succeeded) {
					Section section = serializer.ReadSection (data.ToString (), null);
					profile.SetName (section [Messages2.ak ()].ToString ());
					profile.SetTitle (section [Messages2.acK ()].ToString ());
					profile.SetCaption (section [Messages2.ack ()].ToString ());
					// The role is os only when the field's text exactly matches the fixed message.
					// Any other value gives ot.
					profile.SetRole ((section [Messages2.Lz ()].ToString () == Messages2.aDT ()) ? Direction2.os : Direction2.ot);
				}
				result = profile;


				// When both context values are positive, a picture is downloaded and both caching
				// and the callback wait for OnPictureLoaded. With values 0 and 50 there is no
				// download, and the result is cached and returned at once.
				if (Severity.of == severity && (0 < context.A () && 0 < context.a ())) {
					FacebookRestClient.GetInstance ().DownloadTextureSized (result.GetName (), context.A ()
						, context.a (), OnPictureLoaded);
					return;

				} else if (Severity.of == severity) {

					cache [key] = result;

				}
				if (null != callback) {
					callback (severity, result);
				}

			}

			/// <summary>
			/// A null picture counts as failure. The profile is still passed on, with a null
			/// payload, and is not cached.
			/// </summary>
			private void OnPictureLoaded (UnityEngine.Texture2D picture) {

				Severity severity = (null != picture) ? Severity.of : Severity.og;

				result.SetPayload ((object) picture);

				if (Severity.of == severity) {

					cache [key] = result;

				}
				if (null != callback) {
					callback (severity, result);
				}


			}

		}

		private sealed class ResultRelay {
			public Action<Severity> callback;

			public ResultRelay () {

			}

			/// <summary>
			/// A null or empty error counts as success. The data is ignored.
			/// </summary>
			public void Relay (string error, object data) {
				bool succeeded = string.IsNullOrEmpty (error);
				if (null != callback) {
					callback (succeeded ? Severity.of : Severity.og);
				}
			}
		}

	}

	/// <summary>
	/// Only Subscribe does work. The profile, post and dialog operations throw
	/// NotSupportedException.
	/// </summary>
	public sealed class DeviceLoginSession : IPlayerController {
		private readonly HttpTransport transport;
		private readonly SettingsManager settings;
		public string AppId;
		private bool active;
		public string ApiKey;
		public string Endpoint;
		public string Secret;

		public DeviceLoginSession (Uri serverUri, SettingsManager settings, string appId, string apiKey, string endpoint, string secret) {
			transport = new HttpTransport (new TimedRetryPolicy (5000), serverUri);
			this.settings = settings;
			AppId = appId;
			ApiKey = apiKey;
			Endpoint = endpoint;
			Secret = secret;
		}

		public void Subscribe (Action<Severity, string> callback) {
			DeviceLoginHandler handler = new DeviceLoginHandler ();
			handler.callback = callback;
			handler.Owner = this;
			// The dialog reports to the handler, which needs Owner to reach the private transport.
			EtceteraPromptDialog dialog = new EtceteraPromptDialog (6, AppId, ApiKey, String.Empty, String.Empty, Endpoint, Secret, true, handler.OnDeviceIdReady);
			dialog.Show ();
		}

		public void Dispatch (Action<Severity> callback, LocalizedStrings strings) {
			throw new NotSupportedException ();
		}

		public void Execute (Action<Severity, IPlayerInfo> callback, string path, CallbackContext context) {
			throw new NotSupportedException ();
		}

		/// <summary>
		/// Clears the flag that Pause reports.
		/// </summary>
		public void Stop () {
			active = false;
		}

		public void DispatchTo (Action<Severity> callback, LocalizedText text) {
			throw new NotSupportedException ();
		}

		public bool IsReady () {
			return false;
		}

		public string GetState () {
			return ConfigKeys.channelKey;
		}

		public bool Pause () {
			return active;
		}

		public bool Resume () {
			return true;
		}

		private sealed class DeviceLoginHandler {
			public DeviceLoginSession Owner;
			public Action<Severity, string> callback;

			public DeviceLoginHandler () {
			}

			/// <summary>
			/// On success the code is upper-cased (for example "ab12" becomes "AB12", while null
			/// stays null) and sent together with the device's unique identifier. Otherwise the
			/// callback gets Severity.oH and a null value.
			/// </summary>
			public void OnDeviceIdReady (bool success, string code) {

				if (success) {

					string deviceId = UnityEngine.SystemInfo.deviceUniqueIdentifier;
					code = (null != code) ? code.ToUpperInvariant () : code;
					Action<ApiResult> completed = new Action<ApiResult> (this.OnRequestCompleted);
					Owner.transport.A<string> (Messages2.aDt (), String.Format (Messages2.aDU (), code, deviceId), completed, new object[0]);

				} else if (null != callback) {
					callback (Severity.oH, null);
				}
			}

			/// <summary>
			/// The result starts as failure. Only a response that was not cancelled and passes both
			/// checks is parsed. The value is read with as, so a non-string field gives null while
			/// severity is still of.
			/// </summary>
			public void OnRequestCompleted (ApiResult response) {
				Severity severity = Severity.og;
				string value = null;

				if (!response.Cancelled) {
					if (response.A ().A () && response.A ().d ()) {
						Serializer reader = new Serializer (null);

						Section section = reader.ReadSection (response.A ().C (), null);
						value = section [Messages2.aDu ()] as string;
						severity = Severity.of;
					}
				}
				if (null != callback) {
					callback (severity, value);
				}
			}
		}
	}

	/// <summary>
	/// The setters are internal, so only this assembly fills in a result. GetTotal is not supported
	/// and throws.
	/// </summary>
	public sealed class LoginResult : IPlayerInfo {
		private string name;
		private string title;
		private string tag;
		private string caption;
		private object payload;
		private Direction2 role;



		public long GetTotal () {
			throw new NotSupportedException ();
		}

		public string GetName () {
			return name;
		}

		internal void SetName (string value) {
			name = value;
		}

		public string GetTag () {
			return tag;
		}

		internal void SetTag (string value) {
			tag = value;
		}

		public string GetTitle () {
			return title;
		}

		internal void SetTitle (string value) {
			title = value;
		}

		public string GetCaption () {
			return caption;
		}

		internal void SetCaption (string value) {
			caption = value;
		}

		public Object GetPayload () {
			return payload;
		}

		internal void SetPayload (object value) {
			payload = value;
		}

		public Direction2 GetRole () {
			return role;
		}

		internal void SetRole (Direction2 value) {
			role = value;
		}

		public override String ToString () {
			return String.Format (Messages2.FY (), GetName (), GetTitle (), GetCaption ());
		}
	}
}
