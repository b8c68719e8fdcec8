/*
 * Holds the application's settings, read once from a Unity text resource and kept as one shared
 * instance. Load base64-decodes the resource and passes the bytes, with the static CipherPassword,
 * CipherSalt and CipherKey, through CipherHelper.a. It hands the resulting string as JSON to
 * Serializer.DeserializeTyped, whose JsonMember attributes map keys onto the nested settings
 * classes. Load has to run before anything reads the settings, because it also attaches the
 * application context that GetStoreKind needs. FetchRemoteText builds an address from the
 * analytics section and returns null on any failure, while GetStoreKind derives a store kind from
 * the payment flags and package name and caches it.
 */
using System;
using System.Collections.Generic;
using System.Text;
using Algorithms;
using Behaviors;
using App.Threading;
using Logging;
using UnityEngine;
using Life.Model;

namespace Configuration
{
	/// <summary>
	/// Root of the settings: each public section field at the end is filled from the JSON key in
	/// its JsonMember attribute, and the private fields hold the shared instance, the application
	/// context and the cached store kind.
	/// </summary>
	internal class AppConfig
	{
		#region Constants

		/// <summary>
		/// Static readonly, so each value is computed once on first use of the class and reused by
		/// every Load call; all three go to CipherHelper.a together with the resource bytes.
		/// </summary>
		private static readonly string CipherPassword = Text2.Messages2.fG();
		private static readonly string CipherSalt = Text2.Messages2.fg();
		/// <summary>
		/// Load passes this same array for two separate arguments of CipherHelper.a.
		/// </summary>
		private static readonly byte[] CipherKey = Encoding.UTF8.GetBytes("KEY_PLACEHOLDER");

		#endregion
		#region Constructors

		/// <summary>
		/// Private, so code outside the class gets its instance from Load, which is also where the
		/// context is attached.
		/// </summary>
		private AppConfig()
		{
		}

		#endregion
		#region Public static methods

        /// <summary>
        /// Returns the shared instance and builds it on the first successful call; later calls
        /// return it unchanged and ignore their applicationContext argument. When the resource is
        /// missing it logs an error and returns null, and because instance stays null the next call
        /// tries again.
        /// </summary>
        public static AppConfig Load(IApplicationContext applicationContext)
		{
			if (AppConfig.instance == null)
			{
				// The as-cast yields null both when nothing is found and when the asset isn't a
				// TextAsset, so both cases fall to the error branch.
				TextAsset textAsset = UnityEngine.Resources.Load(Text2.Messages2.fd(), typeof(TextAsset)) as TextAsset;
				if (null != textAsset)
				{
					// Convert.FromBase64String throws FormatException if the asset text is not
					// valid base64; Load doesn't catch it, so instance stays null and the
					// exception reaches the caller.
					byte[] bytes = Convert.FromBase64String(textAsset.text);
					Serializer protoBuf = new Serializer();
					// The returned string goes straight to DeserializeTyped, so it has to be the
					// JSON text of these settings; an exception from either call escapes Load with
					// instance still null.
					string json = CipherHelper.a(bytes, AppConfig.CipherPassword, AppConfig.CipherSalt, AppConfig.CipherKey, AppConfig.CipherKey, 1000);
					AppConfig.instance = protoBuf.DeserializeTyped<AppConfig>(json);
					// The context has no JsonMember mapping, so it is attached here after
					// deserialization; GetStoreKind reads the package name through it.
					AppConfig.instance.context = applicationContext;
				}
				else
				{
                    // Only logs and throws nothing, so the caller gets null from the return below
                    // and a later call retries the load.
                    Debug.LogError(Text2.Messages2.fE());
				}
			}
			return AppConfig.instance;
		}

		#endregion
        #region Public methods
		/// <summary>
		/// Uses an HttpTransport over a TimedRetryPolicy built with 5000 and the analytics base
		/// address, and returns the string it produces. Every exception, whether from building the
		/// address or from the request, is swallowed and turned into null, so callers must treat
		/// null as no text.
		/// </summary>
		public string FetchRemoteText()
		{
			try
			{
				IRequestTransport transport = new TimedRetryPolicy(5000);
				// The ushort Port always fits the int parameter; scheme and host come straight
				// from the analytics section with no checks here.
				Uri requestUri = new UriBuilder(this.Online.Analytics.Scheme, this.Online.Analytics.Host, (int)this.Online.Analytics.Port).Uri;
                return new HttpTransport(transport, requestUri).A<string>(Text2.Messages2.fe(), new object[0]).c();
			}
			catch (Exception)
			{
				return null;
			}
		}

		/// <summary>
		/// Computes the store kind on the first call and caches it in storeKind. Unspecified
		/// doubles as the not-yet-computed marker, so every later call returns the cached value
		/// even if the payment flags change. Amazon payment is checked first and wins. With Amazon
		/// payment off and Google payment off, the result is GooglePlay. The package name is read
		/// only when Google payment is on, which needs the context set by Load, and a name
		/// containing neither text gives Default. Reserved is never returned.
		/// </summary>
		public StoreKind GetStoreKind()
		{
			if (this.storeKind == StoreKind.Unspecified)
			{
				if (this.Amazon.Payment.Enabled)
				{
					this.storeKind = StoreKind.Amazon;
				}
				else
				{
					if (!this.Google.Payment.Enabled)
					{
						this.storeKind = StoreKind.GooglePlay;
					}
					else
					{
						string packageName = this.context.GetPackageName();
						// These are plain substring tests in this order, so a package name
						// containing both texts yields Alternate.
						if (packageName.Contains(Text2.Messages2.fF()))
						{
							this.storeKind = StoreKind.Alternate;
						}
						else
						{
							if (packageName.Contains(Text2.Messages2.ff()))
							{
								this.storeKind = StoreKind.Secondary;
							}
							else
							{
								this.storeKind = StoreKind.Default;
							}
						}
					}
				}
			}
			return this.storeKind;
		}
		#endregion
		#region Types
		/// <summary>
		/// The values have gaps (1 to 3, then 10, 20 and 30). The zero value Unspecified is what
		/// GetStoreKind treats as not yet computed, so it must stay 0 to match the field's initial
		/// value.
		/// </summary>
		[Serializable]
		internal enum StoreKind : uint
		{
			Unspecified = 0u,
			Default = 1u,
			Alternate = 2u,
			Secondary = 3u,
			Reserved = 10u,
			Amazon = 20u,
			GooglePlay = 30u
		}

		/// <summary>
		/// Turns the comma-separated list under the JSON key resolutions into integers.
		/// </summary>
		public sealed class ResolutionSettings
		{
			#region Properties

			/// <summary>
			/// Write-only: the JSON mapping sets it and nothing reads it back. Each set appends to
			/// the existing list rather than replacing it, drops empty entries and trims
			/// whitespace, so "720, 1080," gives 720 and 1080. A non-numeric entry makes int.Parse
			/// throw FormatException, and a null value throws when Split is called.
			/// </summary>
			[JsonMember("resolutions")]
			private string RawResolutions
			{
				set
				{
					string[] array = value.Split(new char[]
					{
						','
					}, StringSplitOptions.RemoveEmptyEntries);
					string[] array2 = array;
					for (int i = 0; i < array2.Length; i++)
					{
						string text = array2[i];
						this.resolutions.Add(int.Parse(text.Trim()));
					}
				}
			}

			#endregion
			#region Fields

			/// <summary>
			/// Starts with capacity 2 but grows as needed; only the RawResolutions setter fills it.
			/// </summary>
			private IList<int> resolutions = new List<int>(2);

			#endregion
			#region Methods

			/// <summary>
			/// Hands the values out through ReadOnlyList2, so callers never get the mutable list
			/// field itself.
			/// </summary>
			public ICollection<int> ReadOnlyResolutions()
			{
				return new ReadOnlyList2<int>(this.resolutions);
			}
			#endregion
		}

        /// <summary>
        /// A section that is only switched on or off.
        /// </summary>
        public sealed class StoreSettings
        {
            [JsonMember("enabled")]
            public bool Enabled;
        }

        /// <summary>
        /// Filled from the JSON section progress (see the Encryption field). Holds one switch plus
        /// two EncryptIv/EncryptKey string pairs, the second pair under encryptiv2 and encryptkey2.
        /// </summary>
        public sealed class EncryptionSettings
        {
            [JsonMember("encrypt")]
            public bool Encrypt;
            [JsonMember("encryptiv")]
            public string EncryptIv;
            [JsonMember("encryptkey")]
            public string EncryptKey;
            [JsonMember("encryptiv2")]
            public string SecondaryEncryptIv;
            [JsonMember("encryptkey2")]
            public string SecondaryEncryptKey;
		}

        /// <summary>
        /// Every nested section is created by its field initializer, so a newly constructed
        /// OnlineSettings has no null section.
        /// </summary>
        public sealed class OnlineSettings
        {
            [JsonMember("web")]
            public WebPageSettings Web = new WebPageSettings();
			[JsonMember("analytics")]
			public AnalyticsSettings Analytics = new AnalyticsSettings();
            [JsonMember("server")]
            public ServerSettings Server = new ServerSettings();
            [JsonMember("links")]
            public LinkSettings Links = new LinkSettings();
            [JsonMember("features")]
            public FeatureSettings Features = new FeatureSettings();

            /// <summary>
            /// FetchRemoteText does not read this section; it takes its address from
            /// AnalyticsSettings.
            /// </summary>
            public sealed class ServerSettings
            {
                [JsonMember("scheme")]
                public string Scheme;
                [JsonMember("host")]
                public string Host;
                [JsonMember("port")]
                public ushort Port;
                [JsonMember("servicekey")]
                public string ServiceKey;
                [JsonMember("crafting")]
                public bool CraftingEnabled;
            }

            public sealed class LinkSettings
            {
                [JsonMember("helpurl")]
                public string HelpUrl;
                [JsonMember("messagesurlformat")]
                public string MessagesUrlFormat;
                [JsonMember("settingsurlformat")]
                public string SettingsUrlFormat;
            }

            public sealed class FeatureSettings
            {
                [JsonMember("deviceinfo")]
                public bool DeviceInfo;
                [JsonMember("pollfeedback")]
                public bool PollFeedback;
                [JsonMember("ratingpoll")]
                public bool RatingPoll;
                [JsonMember("serverevents")]
                public bool ServerEvents;
                [JsonMember("serverlogging")]
                public bool ServerLogging;
            }
			
			public sealed class WebPageSettings
			{
                [JsonMember("mobilehomepage")]
                public string MobileHomePage;
                [JsonMember("mobilehelppage")]
                public string MobileHelpPage;
                [JsonMember("mobilesupportpage")]
                public string MobileSupportPage;
			}

            /// <summary>
            /// FetchRemoteText builds its request address from Scheme, Host and Port in this
            /// section.
            /// </summary>
            public sealed class AnalyticsSettings
            {
                [JsonMember("enabled")]
                public bool Enabled;
                [JsonMember("host")]
                public string Host;
                [JsonMember("port")]
                public ushort Port;
                [JsonMember("publickey")]
                public string PublicKey;
                [JsonMember("scheme")]
                public string Scheme;
                [JsonMember("trackdefects")]
                public bool TrackDefects;
                [JsonMember("trackdevice")]
                public bool TrackDevice;
                [JsonMember("trackevents")]
                public bool TrackEvents;
                [JsonMember("trackmeters")]
                public bool TrackMeters;
                [JsonMember("trackpolls")]
                public bool TrackPolls;
                [JsonMember("trackratingpolls")]
                public bool TrackRatingPolls;
				/// <summary>
				/// Unlike every other field in this class, Identifier has no JsonMember attribute;
				/// its value comes from this initializer when the object is constructed.
				/// </summary>
				public string Identifier         = Text2.Messages2.jx();
			}
		}

        public sealed class AmazonSettings
        {
            /// <summary>
            /// GetStoreKind checks Payment.Enabled before anything else; when it is true the store
            /// kind is Amazon, whatever the other sections say.
            /// </summary>
            [JsonMember("payment")]
            public AmazonPaymentSettings Payment = new AmazonPaymentSettings();
            [JsonMember("store")]
            public StoreSettings Store = new StoreSettings();

			public sealed class AmazonPaymentSettings
			{
                [JsonMember("enabled")]
                public bool Enabled;
			}
		}

        public sealed class GoogleSettings
        {
            [JsonMember("promptreview")]
            public bool PromptReview;
            [JsonMember("gameservices")]
            public GameServicesSettings GameServices = new GameServicesSettings();
            /// <summary>
            /// In GetStoreKind, Payment.Enabled decides whether the package name is consulted
            /// (true) or GooglePlay is chosen outright (false), provided Amazon payment is off.
            /// </summary>
            [JsonMember("payment")]
            public GooglePaymentSettings Payment = new GooglePaymentSettings();
            [JsonMember("enabled")]
            public bool Enabled;
            [JsonMember("store")]
            public StoreSettings Store = new StoreSettings();
            [JsonMember("cloud")]
            public CloudSettings Cloud = new CloudSettings();

            /// <summary>
            /// Unlike AppleSettings.CloudSettings, this flag sits one level down, under sync,
            /// rather than directly under enabled.
            /// </summary>
            public sealed class CloudSettings
            {
                [JsonMember("sync")]
                public StoreSettings Sync = new StoreSettings();
            }

            public sealed class GameServicesSettings
            {
                [JsonMember("appid")]
                public string AppId;
                [JsonMember("clientid")]
                public string ClientId;
                [JsonMember("achievements")]
                public AchievementsSettings Achievements = new AchievementsSettings();
                [JsonMember("storage")]
                public GameStorageSettings Storage = new GameStorageSettings();
           
                public sealed class GameStorageSettings
                {
                    [JsonMember("enabled")]
                    public bool Enabled;
                }

                public sealed class AchievementsSettings
                {
                    [JsonMember("enabled")]
                    public bool Enabled;
                }
			}

            public sealed class GooglePaymentSettings
            {
                [JsonMember("enabled")]
                public bool Enabled;
                [JsonMember("key")]
                public string Key;
			}
		}

        public sealed class AppleSettings
        {
            [JsonMember("promptreview")]
            public bool PromptReview;
            [JsonMember("cloud")]
            public CloudSettings Cloud = new CloudSettings();
            [JsonMember("payment")]
            public ApplePaymentSettings Payment = new ApplePaymentSettings();
            [JsonMember("enabled")]
            public bool Enabled;
            [JsonMember("appid")]
            public string AppId;
            [JsonMember("store")]
            public StoreSettings Store = new StoreSettings();
            [JsonMember("itunesappid")]
            public string ItunesAppId;

			public sealed class CloudSettings
			{
                [JsonMember("enabled")]
                public bool Enabled;
			}

			public sealed class ApplePaymentSettings
			{
                [JsonMember("enabled")]
                public bool Enabled;
			}
		}
        /// <summary>
        /// Holds one section per integration, each created up front. AndroidId and DeviceLogin
        /// reuse StoreSettings because they carry only an enabled flag.
        /// </summary>
        public sealed class PluginSettings
        {
			[JsonMember("flurry")]
			public FlurrySettings Flurry = new FlurrySettings();
			[JsonMember("adjustio")]
			public AdjustSettings AdjustIo = new AdjustSettings();
			[JsonMember("gameanalytics")]
			public GameAnalyticsSettings GameAnalytics = new GameAnalyticsSettings();
			[JsonMember("googleanalytics")]
			public GoogleAnalyticsSettings GoogleAnalytics = new GoogleAnalyticsSettings();
			[JsonMember("sponsorpay")]
			public SponsorPaySettings SponsorPay = new SponsorPaySettings();
			[JsonMember("tapjoy")]
			public TapjoySettings Tapjoy = new TapjoySettings();
			[JsonMember("gan")]
			public GanSettings Gan = new GanSettings();
			[JsonMember("softgames")]
			public SoftGamesSettings SoftGames = new SoftGamesSettings();
			[JsonMember("chartboost")]
			public ChartboostSettings Chartboost = new ChartboostSettings();
			[JsonMember("mobileapptracking")]
			public MobileAppTrackingSettings MobileAppTracking = new MobileAppTrackingSettings();
			[JsonMember("facebook")]
			public FacebookSettings Facebook = new FacebookSettings();
			[JsonMember("honkytonk")]
			public HonkyTonkSettings HonkyTonk = new HonkyTonkSettings();
            [JsonMember("androidid")]
            public StoreSettings AndroidId = new StoreSettings();
            [JsonMember("devicelogin")]
            public StoreSettings DeviceLogin = new StoreSettings();
            [JsonMember("rewards")]
            public RewardSettings Rewards = new RewardSettings();
            [JsonMember("unityanalytics")]
            public UnityAnalyticsSettings UnityAnalytics = new UnityAnalyticsSettings();
            [JsonMember("servertracking")]
            public ServerTrackingSettings ServerTracking = new ServerTrackingSettings();
            [JsonMember("sessionanalytics")]
            public SessionAnalyticsSettings SessionAnalytics = new SessionAnalyticsSettings();
            [JsonMember("pricedisplay")]
            public PriceDisplaySettings PriceDisplay = new PriceDisplaySettings();

            public sealed class RewardSettings
            {
                [JsonMember("enabled")]
                public bool Enabled;
                [JsonMember("rewardid")]
                public string RewardId;
            }

            public sealed class UnityAnalyticsSettings
            {
                [JsonMember("enabled")]
                public bool Enabled;
                [JsonMember("projectid")]
                public string ProjectId;
                [JsonMember("apikey")]
                public string ApiKey;
                [JsonMember("secret")]
                public string Secret;
            }

            public sealed class ServerTrackingSettings
            {
                [JsonMember("enabled")]
                public bool Enabled;
                [JsonMember("endpoint")]
                public string Endpoint;
            }

            public sealed class SessionAnalyticsSettings
            {
                [JsonMember("enabled")]
                public bool Enabled;
                [JsonMember("apikey")]
                public string ApiKey;
                [JsonMember("appid")]
                public string AppId;
                [JsonMember("channel")]
                public string Channel;
                [JsonMember("sessiontimeout")]
                public int SessionTimeout;
            }

            public sealed class PriceDisplaySettings
            {
                [JsonMember("enabled")]
                public bool Enabled;
                [JsonMember("key")]
                public string Key;
            }

            public sealed class FlurrySettings
            {
                [JsonMember("enabled")]
                public bool Enabled;
                /// <summary>
                /// This field has no JsonMember attribute, so a new instance gets 300000 from the
                /// initializer, which is five minutes if read as milliseconds, as the name says.
                /// </summary>
                public int SessionTimeoutMs = 300000;
                [JsonMember("key")]
                public string Key;
                [JsonMember("trackevents")]
                public bool TrackEvents;
                [JsonMember("trackerrors")]
                public bool TrackErrors;
            }

            public sealed class AdjustSettings
            {
                [JsonMember("enabled")]
                public bool Enabled;
                [JsonMember("apptoken")]
                public string AppToken;
			}

            public sealed class GameAnalyticsSettings
            {
                [JsonMember("enabled")]
                public bool Enabled;
                [JsonMember("apikey")]
                public string ApiKey;
                [JsonMember("gamekey")]
                public string GameKey;
                [JsonMember("secretkey")]
                public string SecretKey;
            }

            public sealed class GoogleAnalyticsSettings
            {
                [JsonMember("enabled")]
                public bool Enabled;
                [JsonMember("trackingid")]
                public string TrackingId;
			}

            public sealed class SponsorPaySettings
            {
                [JsonMember("enabled")]
                public bool Enabled;
                [JsonMember("appid")]
                public string AppId;
                [JsonMember("securitytoken")]
                public string SecurityToken;
			}

            public sealed class TapjoySettings
            {
                [JsonMember("enabled")]
                public bool Enabled;
                [JsonMember("appid")]
                public string AppId;
                [JsonMember("secretkey")]
                public string SecretKey;
			}

            public sealed class GanSettings
            {
                [JsonMember("enabled")]
                public bool Enabled;
                [JsonMember("publisherid")]
                public string PublisherId;
			}

            public sealed class SoftGamesSettings
            {
                [JsonMember("enabled")]
                public bool Enabled;
			}

            public sealed class ChartboostSettings
            {
                [JsonMember("enabled")]
                public bool Enabled;
                [JsonMember("appid")]
                public string AppId;
                [JsonMember("appsignature")]
                public string AppSignature;
			}

            public sealed class MobileAppTrackingSettings
            {
                [JsonMember("enabled")]
                public bool Enabled;
                [JsonMember("advertiserid")]
                public string AdvertiserId;
                [JsonMember("advertiserkey")]
                public string AdvertiserKey;
                [JsonMember("siteid")]
                public string SiteId;
                [JsonMember("verifypurchases")]
                public bool VerifyPurchases;
                [JsonMember("packagename")]
                public string PackageName;
			}

            public sealed class FacebookSettings
            {
                [JsonMember("enabled")]
                public bool Enabled;
                [JsonMember("appid")]
                public string AppId;
                [JsonMember("appurl")]
                public string AppUrl;
                [JsonMember("iconurl")]
                public string IconUrl;
                [JsonMember("permissions")]
                public string Permissions;
                [JsonMember("urlformat")]
                public string UrlFormat;
			}

            public sealed class HonkyTonkSettings
            {
                [JsonMember("enabled")]
                public bool Enabled;
			}
        }
		#endregion
        #region Fields

        /// <summary>
        /// The single shared instance; only Load assigns it, and it stays null until a load
        /// succeeds.
        /// </summary>
        private static AppConfig instance;
        /// <summary>
        /// Not part of the JSON; Load attaches it and only GetStoreKind reads it.
        /// </summary>
        private IApplicationContext context;
        /// <summary>
        /// Cache for GetStoreKind; Unspecified means the kind has not been computed yet.
        /// </summary>
        private                    StoreKind               storeKind = StoreKind.Unspecified;
		[JsonMember("resources")]
		public ResolutionSettings Resources = new ResolutionSettings();
        [JsonMember("online")]
		public OnlineSettings Online = new OnlineSettings();
        /// <summary>
        /// Read from the JSON key progress, not encryption.
        /// </summary>
        [JsonMember("progress")]
        public EncryptionSettings   Encryption = new EncryptionSettings();
        [JsonMember("amazon")]
        public AmazonSettings  Amazon = new AmazonSettings();
        [JsonMember("apple")]
        public AppleSettings  Apple = new AppleSettings();
        [JsonMember("google")]
        public GoogleSettings  Google = new GoogleSettings();
        [JsonMember("plugins")]
        public PluginSettings Plugins = new PluginSettings();

		#endregion
	}
}
