/*
 * Connects the game's analytics, logging and ad plugins to the loader's lifecycle, and turns game
 * messages into tracking events. GameBrick loads configuration and log sinks in Init and creates
 * each plugin that the configuration enables in OnAwake. It pauses and resumes sessions along with
 * the app. Once the game loader reports ready, it registers mediators and hands them those
 * plugins. Each mediator attaches to message keys in Activate and reacts in HandleMessage:
 * AnalyticsMediator fans tracked events out to the trackers it holds, ItemCraftingMediator counts
 * purchases into metrics it flushes on a start request, and the offer and game-state mediators
 * drive views.
 */
#define LOGGER
using System;
using System.Collections.Generic;
using System.Threading;
using Algorithms;
using AnimationData;
using App.Actions;
using App.Core;
using App.Scenery;
using App.Threading;
using App.Views;
using static ApplicationViewMonoBehaviour;
using Archive;
using Configuration;
using Core;
using FacebookIntegration;
using Features;
using Game2;
using Handlers;
using Hud;
using Life.Model;
using Life.Unity.Application;
using Life.Unity.Utility;
using Logging;
using Messages;
using Models;
using Nodes;
using Sessions;
using Text2;
using TutorialSteps;
using UnityEngine;
namespace App.Scenery
{
    /// <summary>
    /// Loader brick that owns the plugin instances. Init must run before OnAwake, OnLoad and
    /// OnLoaded, because those methods read the config and loader fields that Init sets.
    /// </summary>
    public sealed class GameBrick : UnityLoaderBrickBase
    {
        private UnityLoader loader;
        /// <summary>
        /// Each plugin field below stays null unless OnAwake finds its plugin enabled in the
        /// config.
        /// </summary>
        private UnityTracker unityTracker;
        private ServerTracker serverTracker;
        private SessionAnalytics sessionAnalytics;
        private IPriceDisplay priceDisplay;
        private MatTracker matTracker;
        /// <summary>
        /// Ad client, created only when its plugin is enabled; OnLoaded checks both the instance
        /// and the flag before registering a guard for it.
        /// </summary>
        private ChartboostAds chartboost;
        private AppConfig config;

        /// <summary>
        /// Loads the app config from the loader's context and sends Unity's log output to
        /// OnUnityLog. It then adds three appenders: a native sink, a callback sink that feeds
        /// OnLogEntry, and an alert sink on the hub.
        /// </summary>
        public override void Init(UnityLoader loader)
        {
            this.config = AppConfig.Load(loader.AppContext);
            Application.RegisterLogCallback(new Application.LogCallback(this.OnUnityLog));
            Log.RegisterAppenders(new IAppender[]
            {
                new NativeLogSink(loader.AppContext),
                new CallbackLogSink(new Action<string, string, DateTime>(this.OnLogEntry)),
                new AlertLogSink(loader.Hub)
            });
            this.loader = loader;
        }

        /// <summary>
        /// Texts of exceptions already logged. An exception whose full text repeats is logged only
        /// once for the life of the brick.
        /// </summary>
        private readonly HashSet<string> reportedExceptions = new HashSet<string>();
        private void ReportException(Exception exception)
        {
            // The key is the whole ToString text, including message and stack trace, so the same
            // exception type thrown from a different call site is logged again.
            string text = exception.ToString();
            if (this.reportedExceptions.Contains(text))
            {
                return;
            }
            this.reportedExceptions.Add(text);
            Log.Error(Messages2.UnhandledExceptionTag(), text, new object[0]);
        }
        /// <summary>
        /// Reacts only to Unity log entries of type Exception; errors, warnings and plain logs pass
        /// through untouched. The condition and stack trace are joined into one UnityException
        /// text, which is what ReportException dedupes on.
        /// </summary>
        private void OnUnityLog(string condition, string stackTrace, LogType type)
        {
            if (type == LogType.Exception)
            {
                UnityException exception = new UnityException(string.Format(Messages2.UnityExceptionFormat(), condition, stackTrace));
                this.ReportException(exception);
            }
        }

        /// <summary>
        /// Each plugin block is independent and reads its own config section, so any subset can be
        /// enabled. Session analytics opens a session with the configured timeout, the price
        /// display is started and the tracking client measures a session straight away.
        /// </summary>
        public override void OnAwake()
        {
            if (this.config.Plugins.UnityAnalytics.Enabled)
            {
                this.unityTracker = new UnityTracker(this.config.Plugins.UnityAnalytics.ProjectId, this.config.Plugins.UnityAnalytics.ApiKey, this.config.Plugins.UnityAnalytics.Secret, this.loader.AppVersion.Name);
            }
            if (this.config.Plugins.ServerTracking.Enabled)
            {
                this.serverTracker = new ServerTracker(this.config.Plugins.ServerTracking.Endpoint, this.loader.AppContext.GetApplicationLabel(), this.loader.AppContext.GetPackageName(), this.loader.AppVersion.Name);
            }
            if (this.config.Plugins.SessionAnalytics.Enabled)
            {
                this.sessionAnalytics = new SessionAnalytics(this.config.Plugins.SessionAnalytics.ApiKey, this.config.Plugins.SessionAnalytics.AppId, this.config.Plugins.SessionAnalytics.Channel);
                this.sessionAnalytics.StartSession((long)this.config.Plugins.SessionAnalytics.SessionTimeout);
            }
            if (this.config.Plugins.PriceDisplay.Enabled)
            {
                this.priceDisplay = new IPriceDisplay(this.config.Plugins.PriceDisplay.Key);
                this.priceDisplay.Start();
            }
            if (this.config.Plugins.MobileAppTracking.Enabled)
            {
                this.matTracker = new MatTracker(this.config.Plugins.MobileAppTracking.AdvertiserId, this.config.Plugins.MobileAppTracking.AdvertiserKey, this.config.Plugins.MobileAppTracking.SiteId);
                this.matTracker.MeasureSession();
            }
            if (this.config.Plugins.Chartboost.Enabled)
            {
                this.chartboost = new ChartboostAds(this.config.Plugins.Chartboost.AppId, this.config.Plugins.Chartboost.AppSignature);
            }
        }

        /// <summary>
        /// Builds a purchase tracker on the hub that uses the tracking client and the Unity tracker
        /// as its message sinks, then adds it to the loader as a module.
        /// </summary>
        public override void OnLoad()
        {
            Sessions.PurchaseTracker tracker = new Sessions.PurchaseTracker(this.loader.Hub, new IMessageSink[]
            {
                this.matTracker,
                this.unityTracker
            });
            this.loader.AddModule(tracker);
        }

        /// <summary>
        /// Ends the analytics session and stops the price display so that OnResume can start them
        /// again as a pair. Passing true to GetTotalMemory forces a collection before the memory
        /// figure is logged; resume and shutdown pass false and log without collecting.
        /// </summary>
        public override void OnPause()
        {
            if (this.sessionAnalytics != null)
            {
                this.sessionAnalytics.EndSession();
            }
            if (this.priceDisplay != null)
            {
                this.priceDisplay.Stop();
            }
            Log.Notice(Messages2.PauseNotice(), new object[]
            {
                GC.GetTotalMemory(true)
            });
        }

        /// <summary>
        /// Mirror of OnPause: restarts the session with the same configured timeout used in
        /// OnAwake, and restarts the price display.
        /// </summary>
        public override void OnResume()
        {
            if (this.sessionAnalytics != null)
            {
                this.sessionAnalytics.StartSession((long)this.config.Plugins.SessionAnalytics.SessionTimeout);
            }
            if (this.priceDisplay != null)
            {
                this.priceDisplay.Start();
            }
            Log.Notice(Messages2.ResumeNotice(), new object[]
            {
                GC.GetTotalMemory(false)
            });
        }

        /// <summary>
        /// Same teardown as OnPause, but the memory figure is logged without forcing a collection.
        /// </summary>
        public override void OnShutdown()
        {
            if (this.sessionAnalytics != null)
            {
                this.sessionAnalytics.EndSession();
            }
            if (this.priceDisplay != null)
            {
                this.priceDisplay.Stop();
            }
            Log.Notice(Messages2.ShutdownNotice(), new object[]
            {
                GC.GetTotalMemory(false)
            });
        }

        /// <summary>
        /// Returns false for any key other than the game loader's, so the mediators are registered
        /// only when that loader is reported loaded; it returns true once registration is done.
        /// </summary>
        public override bool OnLoaded(string key)
        {
            if (!(key == GameLoaderBrick.LoaderKey))
            {
                return false;
            }
            if (this.matTracker != null)
            {
                // The boolean is true only when the store kind is Reserved.
                this.loader.RegisterMediator(new LevelReachedHandler(this.matTracker, this.config.GetStoreKind() == AppConfig.StoreKind.Reserved), GameBrick.logTag);
            }
            // The store kind picks one branch. Alternate registers the price display handler,
            // GooglePlay registers neither handler, and any other kind registers a CommandRouter.
            // For example, Reserved gets the CommandRouter plus the level handler above with true.
            if (this.config.GetStoreKind() == AppConfig.StoreKind.Alternate)
            {
                this.loader.RegisterMediator(new PriceDisplayHandler(this.priceDisplay, this.unityTracker), GameBrick.logTag);
            }
            else if (this.config.GetStoreKind() != AppConfig.StoreKind.GooglePlay)
            {
                this.loader.RegisterMediator(new CommandRouter(), GameBrick.logTag);
            }
            // The analytics mediator is always registered and gets every plugin reference,
            // including null ones. The server-events flag becomes its sendGameplayEvents switch
            // and the device-info flag becomes its sendDeviceInfo switch.
            this.loader.RegisterMediator(new AnalyticsMediator(this.loader.SettingsLookup, this.unityTracker, this.serverTracker, this.sessionAnalytics, this.priceDisplay, this.config.Online.Features.ServerEvents, this.config.Online.Features.DeviceInfo), GameBrick.logTag);
            if (this.chartboost != null && this.config.Plugins.Chartboost.Enabled)
            {
                this.loader.RegisterMediator(new ResponseGuard(this.chartboost), GameBrick.logTag);
            }
            // Google is checked first, so when both store flags are set only the Android notice is
            // added here.
            if (this.config.Google.Enabled)
            {
                this.loader.Hub.GetRegistry().Add(new DeferredNotice(new EtceteraAndroidSubscription(12), Messages2.AndroidNoticeTitle(), Messages2.AndroidNoticeText()));
            }
            else if (this.config.Apple.Enabled)
            {
                this.loader.Hub.GetRegistry().Add(new DeferredNotice(new EtceteraSubscription(this.config.Apple.AppId, 168), Messages2.AppleNoticeTitle(), Messages2.AppleNoticeText()));
            }
            // This registration follows the runtime platform, not the config flags, so it is added
            // even when neither store flag is set.
            if (Application.platform == RuntimePlatform.Android)
            {
                this.loader.Hub.GetRegistry().Add(new StringApplier(new EtceteraAndroidSubscription(12), Messages2.AndroidNoticeTitle(), Messages2.AndroidNoticeText()));
            }
            else
            {
                this.loader.Hub.GetRegistry().Add(new StringApplier(new EtceteraSubscription(this.config.Apple.AppId, 168), Messages2.AppleNoticeTitle(), Messages2.AppleNoticeText()));
            }
            if (this.config.Online.Features.PollFeedback)
            {
                this.loader.Hub.GetRegistry().Add(new PollFeedbackHandler());
            }
            // When the Apple app id is null, the poll gets an empty string instead.
            if (this.config.Online.Features.RatingPoll)
            {
                this.loader.Hub.GetRegistry().Add(new RatingPollFeature(168u, this.config.Apple.AppId ?? string.Empty));
            }
            // Forces a collection before logging memory, as OnPause does.
            Log.Notice(Messages2.LoadedNotice(), new object[]
            {
                GC.GetTotalMemory(true)
            });
            return true;
        }

        /// <summary>
        /// Receives every log entry through the callback sink registered in Init, possibly on a
        /// thread-pool thread.
        /// </summary>
        private void OnLogEntry(string tag, string message, DateTime time)
        {
            if (this.config.Online.Features.ServerLogging)
            {
                // The device model is read only off pool threads, since Unity's API is meant for
                // the main thread. On pool threads the field is sent empty.
                string deviceModel = string.Empty;
                if (!Thread.CurrentThread.IsThreadPoolThread)
                {
                    deviceModel = SystemInfo.deviceModel;
                }
                // The entry is queued as a SecurityEvent, with the tag carried in its Seconds
                // field and the device model in Info.
                this.loader.Hub.GetRequestQueue().Send(new SelectionMessage
                {
                    Selection = new SecurityEvent
                    {
                        Seconds = tag,
                        Message = message,
                        Info = deviceModel
                    }
                });
            }
            // Forwarding to session analytics also requires a non-pool thread, a live session
            // object and that object's ReportsErrors flag.
            if (!Thread.CurrentThread.IsThreadPoolThread && this.sessionAnalytics != null && this.sessionAnalytics.ReportsErrors)
            {
                this.sessionAnalytics.LogError(string.Format(Messages2.LogErrorFormat(), new object[]
                {
                    tag
                }), message, tag);
            }
        }
        /// <summary>
        /// Tag under which OnLoaded registers all of its mediators.
        /// </summary>
        public static readonly string logTag = Messages2.GameLogTag();
    }
}
namespace Features
{
    /// <summary>
    /// Binds one offer unit to a view and rebinds it whenever the result batch changes. The owner
    /// must call Dispose to detach the batch listener and destroy the view.
    /// </summary>
    public class DialogueOfferMediator : IDisposable
    {
        private ResultBatch batch;
        private Unit offer;
        private DialogueOfferItemContainerBase offerView;

        public Unit Offer
        {
            get
            {
                return this.offer;
            }
            private set
            {
                this.offer = value;
            }
        }

        public DialogueOfferItemContainerBase OfferView
        {
            get
            {
                return this.offerView;
            }
            private set
            {
                this.offerView = value;
            }
        }

        public DialogueOfferMediator(ResultBatch batch, Unit offer)
        {
            this.batch = batch;
            this.Offer = offer;
            // The listener is attached before any view exists. Changes that arrive before
            // CreateView are dropped by the null check in OnResultsChanged.
            this.batch.AddChangeListener(new Action<IEnumerable<TextEntry>, PurchaseStatus>(this.OnResultsChanged));
        }

        public void Dispose()
        {
            // A new delegate over the same method and target compares equal to the one added in
            // the constructor, so this removes it.
            this.batch.RemoveChangeListener(new Action<IEnumerable<TextEntry>, PurchaseStatus>(this.OnResultsChanged));
            // Unity overloads equality for objects, so a view whose GameObject is already
            // destroyed also counts as null here.
            if (null != this.OfferView)
            {
                UnityEngine.Object.Destroy(this.OfferView.gameObject);
            }
            this.Offer = null;
            this.OfferView = null;
        }

        /// <summary>
        /// Instantiates the prefab as a child of parent, renames it, finds the container component
        /// in it and binds the offer with the text currently in the batch. Call it once; a second
        /// call creates another child and leaves the first one undisposed.
        /// </summary>
        public void CreateView(GameObject parent, GameObject prefab, string name)
        {
            GameObject gameObject = UnityUIHelper.CreateChild(parent, prefab, false);
            gameObject.name = name;
            this.OfferView = UnityGameObjectHelper.FindComponent<DialogueOfferItemContainerBase>(gameObject, true);
            this.OfferView.Bind(this.Offer, this.FindText(this.Offer, this.batch.GetSources()));
        }

        /// <summary>
        /// Ignores the arguments and re-reads the sources from the batch, so the view always shows
        /// the batch's current state.
        /// </summary>
        private void OnResultsChanged(IEnumerable<TextEntry> entries, PurchaseStatus status)
        {
            if (null != this.OfferView)
            {
                this.OfferView.Bind(this.Offer, this.FindText(this.Offer, this.batch.GetSources()));
            }
        }

        /// <summary>
        /// Returns the first entry whose Text equals the offer bonus's Label under string.Compare,
        /// which is case- and culture-sensitive. It returns null when entries is null or nothing
        /// matches. For a label "b" and entries "a", "b", "b", it returns the first "b".
        /// </summary>
        private TextEntry FindText(Unit unit, IEnumerable<TextEntry> entries)
        {
            if (entries != null)
            {
                return Enumerables.FirstOrDefault(entries, (TextEntry entry) => string.Compare(entry.Text, unit.GetBonus().Label) == 0);
            }
            return null;
        }
    }
    /// <summary>
    /// Carries no data; only its event key is used, as the trigger for showing the game-state view.
    /// </summary>
    public sealed class HomeState : DataModel<HomeState>
    {
    }
    public sealed class GameStateMediator : ViewMediator<GameStateMediator>
    {
        private readonly string startButtonName = Messages2.StartButtonName();
        private readonly string viewName = Messages2.GameStateViewName();
        private readonly string viewPrefab = Messages2.GameStateViewPrefab();
        /// <summary>
        /// Listens for the home-state key and for button payloads.
        /// </summary>
        public override void Activate()
        {
            ((Context<GameStateMediator>)this).GetContext().Attach(this, new string[]
            {
                EventKey<HomeState>.Key,
                EventKey<EventPayload>.Key
            });
        }

        /// <summary>
        /// A home-state message shows the view. A payload counts only when it targets this mediator
        /// and its first parameter is the start button name; then a click sends LevelStartedSignal
        /// and any other button action is ignored.
        /// </summary>
        public override void HandleMessage(IMessage message)
        {
            if (message.GetKey() == EventKey<HomeState>.Key)
            {
                this.ShowView();
                return;
            }
            if (message.GetKey() == EventKey<EventPayload>.Key)
            {
                EventPayload payload = message as EventPayload;
                if (this == payload.Value && (payload.Parameters[0] as string) == this.startButtonName)
                {
                    ButtonAction action = payload.Category;
                    if (action != ButtonAction.Click)
                    {
                        return;
                    }
                    ((Context<GameStateMediator>)this).GetTransform().Send(new LevelStartedSignal());
                }
            }
        }

        /// <summary>
        /// Requests the scene with this mediator as owner and the start button name, the same name
        /// HandleMessage compares against the payload's first parameter.
        /// </summary>
        private void ShowView()
        {
            ((Context<GameStateMediator>)this).GetContext().Dispatch(new SceneRequest(new ActionWidget(this, this.GetName(), this.viewName, this.viewPrefab, null, null), this, new string[]
            {
                this.startButtonName
            }));
        }
    }
    /// <summary>
    /// Turns game messages into analytics events. Each handler filters by id lists or flags,
    /// gathers parameters and calls Track, which adds the player level and fans the event out to
    /// the Unity tracker, session analytics, the price display and, when enabled, a gameplay event
    /// on the transform.
    /// </summary>
    internal sealed class AnalyticsMediator : ViewMediator<AnalyticsMediator>
    {
        private const bool DefaultOff = false;
        private const bool DefaultOn = true;
        private const string CategoryUser = "User";
        private const string EventLevelReached = "LevelReached";
        private const string EventTutorial01Finished = "Tutorial01Finished";
        private const string EventTutorial02Finished = "Tutorial02Finished";
        private const string CategorySocial = "Social";
        private const string EventPublished = "Published";
        private const string EventConnected = "Connected";
        private const string CategoryTileObject = "TileObject";
        private const string EventAdd = "Add";
        private const string CategoryQuest = "Quest";
        private const string EventStarted = "Started";
        private const string EventFinished = "Finished";
        private const string CategoryOffer = "Offer";
        private const string EventExecuted = "Executed";
        private const string DeviceLoggedKey = "_AnalyticsDeviceLogged";
        /// <summary>
        /// Both tutorial ids also appear in questIds, so completing either quest yields a quest
        /// event and a tutorial event.
        /// </summary>
        private const uint FirstTutorialQuestId = 5205u;
        private const uint SecondTutorialQuestId = 6653u;
        private readonly SettingsManager settings;
        private readonly UnityTracker unityTracker;
        private readonly ServerTracker serverTracker;
        private readonly SessionAnalytics sessionAnalytics;
        private readonly IPriceDisplay priceDisplay;
        private readonly bool sendGameplayEvents;
        private readonly bool sendDeviceInfo;
        /// <summary>
        /// Quests whose start and finish are tracked; OnElementStyled checks each styled element's
        /// container id against this list.
        /// </summary>
        private readonly ItemBuffer<uint> questIds = new ItemBuffer<uint>
        {
            4452u,
            7962u,
            4434u,
            4440u,
            4436u,
            4447u,
            4445u,
            4443u,
            5193u,
            6651u,
            6665u,
            4059u,
            7953u,
            5179u,
            5181u,
            5219u,
            5171u,
            3968u,
            5205u,
            4473u,
            6659u,
            7816u,
            6653u
        };
        /// <summary>
        /// Tile objects whose placement on the map is tracked.
        /// </summary>
        private readonly ItemBuffer<uint> tileObjectIds = new ItemBuffer<uint>
        {
            113u,
            114u,
            123u,
            186u,
            188u,
            117u,
            2385u,
            2400u,
            2408u,
            2417u,
            2446u,
            2452u,
            2463u,
            2484u,
            1591u,
            2493u,
            2494u,
            2460u,
            3064u,
            1553u
        };
        /// <summary>
        /// Offer bonus ids that are tracked when an item is tagged.
        /// </summary>
        private readonly ItemBuffer<uint> offerIds = new ItemBuffer<uint>
        {
            6517u,
            8003u,
            8004u,
            8005u,
            8006u,
            8007u,
            8009u,
            8011u
        };
        /// <summary>
        /// Maps the keys built by LookupPriceToken to the tokens reported to the price display.
        /// Events whose key is missing here report nothing to it.
        /// </summary>
        private readonly Dictionary<string, string> priceTokens = new Dictionary<string, string>
        {
            {
                Messages2.EventKey01(),
                Messages2.EventToken01()
            },
            {
                Messages2.Tutorial01Event(),
                Messages2.EventToken02()
            },
            {
                Messages2.Tutorial02Event(),
                Messages2.EventToken03()
            },
            {
                Messages2.EventKey04(),
                Messages2.EventToken04()
            },
            {
                Messages2.EventKey05(),
                Messages2.EventToken05()
            },
            {
                Messages2.EventKey06(),
                Messages2.EventToken06()
            },
            {
                Messages2.EventKey07(),
                Messages2.EventToken07()
            },
            {
                Messages2.EventKey08(),
                Messages2.EventToken08()
            },
            {
                Messages2.EventKey09(),
                Messages2.EventToken09()
            },
            {
                Messages2.EventKey10(),
                Messages2.EventToken10()
            },
            {
                Messages2.EventKey11(),
                Messages2.EventToken11()
            },
            {
                Messages2.EventKey12(),
                Messages2.EventToken12()
            },
            {
                Messages2.EventKey13(),
                Messages2.EventToken13()
            },
            {
                Messages2.EventKey14(),
                Messages2.EventToken14()
            },
            {
                Messages2.EventKey15(),
                Messages2.EventToken15()
            },
            {
                Messages2.EventKey16(),
                Messages2.EventToken16()
            },
            {
                Messages2.EventKey17(),
                Messages2.EventToken17()
            },
            {
                Messages2.EventKey18(),
                Messages2.EventToken18()
            },
            {
                Messages2.EventKey19(),
                Messages2.EventToken19()
            },
            {
                Messages2.EventKey20(),
                Messages2.EventToken20()
            },
            {
                Messages2.EventKey21(),
                Messages2.EventToken21()
            },
            {
                Messages2.EventKey22(),
                Messages2.EventToken22()
            },
            {
                Messages2.EventKey23(),
                Messages2.EventToken23()
            },
            {
                Messages2.EventKey24(),
                Messages2.EventToken24()
            },
            {
                Messages2.EventKey25(),
                Messages2.EventToken25()
            },
            {
                Messages2.EventKey26(),
                Messages2.EventToken26()
            },
            {
                Messages2.EventKey27(),
                Messages2.EventToken27()
            }
        };
        public AnalyticsMediator(SettingsManager settings, UnityTracker unityTracker, ServerTracker serverTracker, SessionAnalytics sessionAnalytics, IPriceDisplay priceDisplay, bool sendGameplayEvents, bool sendDeviceInfo)
        {
            this.settings = settings;
            this.unityTracker = unityTracker;
            this.sessionAnalytics = sessionAnalytics;
            this.priceDisplay = priceDisplay;
            this.serverTracker = serverTracker;
            this.sendGameplayEvents = sendGameplayEvents;
            this.sendDeviceInfo = sendDeviceInfo;
        }
        /// <summary>
        /// Attaches ten keys, but HandleMessage dispatches only seven of them; messages for the
        /// other keys fall through with no action.
        /// </summary>
        public override void Activate()
        {
            ((Context<AnalyticsMediator>)this).GetContext().Attach(this, new string[]
            {
                EventKey<StyleApplied>.Key,
                EventKey<TypesAdded>.Key,
                EventKey<TypesRemoved>.Key,
                EventKey<TicksSet>.Key,
                EventKey<ElementStyled>.Key,
                EventKey<ItemPlaced>.Key,
                EventKey<ItemWithTagMessage>.Key,
                EventKey<ItemReceived>.Key,
                EventKey<Refreshed>.Key,
                EventKey<TextMessage>.Key
            });
        }
        /// <summary>
        /// Dispatches on the message key; each branch casts the message to its type and returns
        /// after handling.
        /// </summary>
        public override void HandleMessage(IMessage message)
        {
            if (message.GetKey() == EventKey<ElementStyled>.Key)
            {
                ElementStyled styled = message as ElementStyled;
                this.OnElementStyled(styled.Element, styled.Style);
                return;
            }
            if (message.GetKey() == EventKey<ItemPlaced>.Key)
            {
                ItemPlaced placed = message as ItemPlaced;
                this.OnItemPlaced(placed.Previous);
                return;
            }
            if (message.GetKey() == EventKey<ItemWithTagMessage>.Key)
            {
                ItemWithTagMessage tagged = message as ItemWithTagMessage;
                this.OnItemTagged(tagged.item);
                return;
            }
            if (message.GetKey() == EventKey<TicksSet>.Key)
            {
                TicksSet ticksSet = message as TicksSet;
                this.OnTicksSet(ticksSet.Ticks);
                return;
            }
            if (message.GetKey() == EventKey<ItemReceived>.Key)
            {
                ItemReceived received = message as ItemReceived;
                // Only items of High severity produce a social event.
                this.OnItemReceived(received.Item == Severity.High);
                return;
            }
            if (message.GetKey() == EventKey<Refreshed>.Key)
            {
                this.OnRefreshed();
                return;
            }
            if (message.GetKey() == EventKey<TextMessage>.Key)
            {
                TextMessage text = message as TextMessage;
                // Only completed text messages trigger a device report.
                this.OnTextMessage(text.Status == EventKind.Completed);
            }
        }

        /// <summary>
        /// Quest events need the container id to be in questIds. Tutorial events need only
        /// completion and one of the two tutorial ids. For example, completing quest 5205 tracks
        /// the quest-finished event with name and id, and then the first tutorial event.
        /// </summary>
        private void OnElementStyled(TimedRecord record, Quality quality)
        {
            if (this.questIds.Contains(record.GetContainer().Id))
            {
                string str = null;
                if (record.GetKind() == Quality.Completed)
                {
                    str = Messages2.QuestFinishedEvent();
                }
                else if (record.GetKind() == Quality.Active && quality != default(Quality))
                {
                    str = Messages2.QuestStartedEvent();
                }
                if (str != null)
                {
                    long level = this.GetLevel();
                    Dictionary<string, string> dictionary = new Dictionary<string, string>();
                    dictionary.Add(Messages2.NameParameter(), record.GetContainer().Description);
                    dictionary.Add(Messages2.IdParameter(), record.GetContainer().Id.ToString());
                    this.Track(level, dictionary, new string[]
                    {
                        Messages2.QuestCategory(),
                        str
                    });
                }
            }
            // This check is independent of the questIds test above.
            if (record.GetKind() == Quality.Completed)
            {
                string str2 = null;
                if (record.GetContainer().Id == FirstTutorialQuestId)
                {
                    str2 = Messages2.Tutorial01Event();
                }
                else if (record.GetContainer().Id == SecondTutorialQuestId)
                {
                    str2 = Messages2.Tutorial02Event();
                }
                if (str2 != null)
                {
                    this.Track(this.GetLevel(), new string[]
                    {
                        Messages2.UserCategory(),
                        str2
                    });
                }
            }
        }

        /// <summary>
        /// The ticks value serves as the level and is also formatted into a third category. For
        /// ticks 7, the categories are the user category, the level-reached event and LevelFormat
        /// applied to 7.
        /// </summary>
        private void OnTicksSet(long ticks)
        {
            this.Track(ticks, new string[]
            {
                Messages2.UserCategory(),
                Messages2.LevelReachedEvent(),
                string.Format(Messages2.LevelFormat(), ticks)
            });
        }
        /// <summary>
        /// Sends an offer-executed event with the bonus name, id and node, but only for bonus ids
        /// in offerIds.
        /// </summary>
        private void OnItemTagged(Unit unit)
        {
            if (this.offerIds.Contains(unit.GetBonus().Id))
            {
                long level = this.GetLevel();
                Dictionary<string, string> dictionary = new Dictionary<string, string>();
                dictionary.Add(Messages2.NameParameter(), unit.GetBonus().Description);
                dictionary.Add(Messages2.IdParameter(), unit.GetBonus().Id.ToString());
                dictionary.Add(Messages2.NodeParameter(), unit.GetNode().ToString());
                this.Track(level, dictionary, new string[]
                {
                    Messages2.OfferCategory(),
                    Messages2.OfferExecutedEvent()
                });
            }
        }

        /// <summary>
        /// A null item, or one whose footprint id is not in tileObjectIds, is ignored.
        /// </summary>
        private void OnItemPlaced(MapItem item = null)
        {
            if (null != item && this.tileObjectIds.Contains(item.GetFootprint().Id))
            {
                this.TrackTileObject(item, Messages2.TileObjectAddEvent());
            }
        }

        private void TrackTileObject(MapItem item, string eventName)
        {
            long level = this.GetLevel();
            Dictionary<string, string> dictionary = new Dictionary<string, string>();
            dictionary.Add(Messages2.TileNameParameter(), item.GetFootprint().DisplayName);
            dictionary.Add(Messages2.IdParameter(), item.GetFootprint().Id.ToString());
            this.Track(level, dictionary, new string[]
            {
                Messages2.TileObjectCategory(),
                eventName
            });
        }
        /// <summary>
        /// Non-high items send nothing; high ones send a social event with one fixed parameter.
        /// </summary>
        private void OnItemReceived(bool isHigh)
        {
            if (isHigh)
            {
                long level = this.GetLevel();
                Dictionary<string, string> dictionary = new Dictionary<string, string>();
                dictionary.Add(Messages2.SocialParameter(), Messages2.SocialParameterValue());
                this.Track(level, dictionary, new string[]
                {
                    Messages2.SocialCategory(),
                    Messages2.SocialEvent()
                });
            }
        }

        /// <summary>
        /// Each refresh sends an AdvertisingEvent with the level, store entries 12, 13 and 17, the
        /// advertiser id and the current UTC ticks.
        /// </summary>
        private void OnRefreshed()
        {
            ((Context<AnalyticsMediator>)this).GetTransform().Send(new PayloadMessage
            {
                Payload = new AdvertisingEvent
                {
                    Level = this.GetLevel(),
                    Score = ((TrackerBase)this.GetName()).Context().Pages().Store(12u),
                    HitCount = ((TrackerBase)this.GetName()).Context().Pages().Store(13u),
                    MatchTime = ((TrackerBase)this.GetName()).Context().Pages().Store(17u),
                    AdId = ((TrackerBase)this.GetName()).AppContext().GetAdvertiserId(),
                    ClientTime = DateTime.UtcNow.Ticks
                }
            });
            // While the setting still holds its default, device info is sent and the setting is
            // then set to true. This limits the refresh-triggered device report to once for as
            // long as the setting keeps that value.
            if (this.settings.IsDefault(Setting.DeviceTracked))
            {
                this.TrackDevice();
                this.settings.SetValue(Setting.DeviceTracked, true);
            }
        }
        /// <summary>
        /// Unlike OnRefreshed, this path has no one-time gate; each completed message sends device
        /// info again.
        /// </summary>
        private void OnTextMessage(bool completed)
        {
            if (completed)
            {
                this.TrackDevice();
            }
        }

        /// <summary>
        /// Does nothing unless device info was enabled at construction. Otherwise it sends model,
        /// OS, memory and the persistent data path as a SelectionMessage.
        /// </summary>
        private void TrackDevice()
        {
            if (this.sendDeviceInfo)
            {
                SystemInfoEvent systemInfo = new SystemInfoEvent
                {
                    Model = SystemInfo.deviceModel,
                    OperatingSystem = SystemInfo.operatingSystem,
                    MemoryMb = SystemInfo.systemMemorySize,
                    Extras = new Dictionary<string, string>(2)
                    {
                        {
                            Messages2.DataPathParameter(),
                            ((TrackerBase)this.GetName()).AppContext().GetPersistentDataPath()
                        }
                    }
                };
                // On Android only, CPU, GPU and screen size in pixels are added; Extras was sized
                // for these two entries.
                if (Application.platform == RuntimePlatform.Android)
                {
                    systemInfo.CpuCores = SystemInfo.processorCount;
                    systemInfo.CpuType = SystemInfo.processorType;
                    systemInfo.Graphics = SystemInfo.graphicsDeviceName;
                    systemInfo.Extras.Add(Messages2.ScreenParameter(), string.Format(Messages2.ScreenSizeFormat(), UnityConfig.DisplayMetrics.WidthPixels, UnityConfig.DisplayMetrics.HeightPixels));
                }
                ((Context<AnalyticsMediator>)this).GetTransform().Send(new SelectionMessage
                {
                    Selection = systemInfo
                });
            }
        }

        /// <summary>
        /// Convenience overload for events without parameters; Track adds the level to the new
        /// dictionary.
        /// </summary>
        private void Track(long level, params string[] categories)
        {
            this.Track(level, new Dictionary<string, string>(), categories);
        }

        /// <summary>
        /// Adds the level to the caller's dictionary, so callers must pass a fresh one:
        /// Dictionary.Add throws if the level key is already present. The session, price and
        /// gameplay stages each have their own try, so a failure is logged and later stages still
        /// run; the Unity tracker stage has no try.
        /// </summary>
        private void Track(long level, Dictionary<string, string> parameters, params string[] categories)
        {
            Guard.NotNull(parameters, Messages2.ParametersArgumentName());
            parameters.Add(Messages2.LevelParameter(), level.ToString());
            // The event is sent with a value only when a value parameter is present and parses as
            // a float; otherwise the plain event name is tracked.
            if (this.unityTracker != null)
            {
                float value;
                if (parameters.ContainsKey(Messages2.ValueParameter()) && float.TryParse(parameters[Messages2.ValueParameter()], out value))
                {
                    this.unityTracker.TrackEventWithValue(this.BuildEventName(parameters, categories), value);
                }
                else
                {
                    this.unityTracker.TrackEvent(this.BuildEventName(parameters, categories));
                }
            }
            // Session analytics receives the event only when it has at most ten parameters,
            // counting the level just added, and only while its session is active.
            if (parameters.Count <= 10)
            {
                try
                {
                    if (this.sessionAnalytics != null && this.sessionAnalytics.IsSessionActive)
                    {
                        this.sessionAnalytics.LogEvent(this.JoinCategories(categories), parameters);
                    }
                }
                catch (Exception exception)
                {
                    Log.Error(Messages2.AnalyticsLogTag(), Messages2.SessionAnalyticsError(), new[]
                    {
                        exception
                    });
                }
            }
            try
            {
                if (this.priceDisplay != null)
                {
                    string text = this.LookupPriceToken(parameters, categories);
                    if (text != null)
                    {
                        this.priceDisplay.Report(text);
                    }
                }
            }
            catch (Exception exception)
            {
                Log.Error(Messages2.AnalyticsLogTag(), Messages2.PriceDisplayError(), new[]
                {
                    exception
                });
            }
            try
            {
                // The gameplay event is built only when the flag is set and something subscribes
                // to SelectionMessage; it reuses the event name built for the Unity tracker.
                if (this.sendGameplayEvents && ((Context<AnalyticsMediator>)this).GetTransform().HasSubscribers(EventKey<SelectionMessage>.Key))
                {
                    GameplayEvent gameplayEvent = new GameplayEvent
                    {
                        EventKind = this.BuildEventName(parameters, categories),
                        Level = level,
                        Score = ((TrackerBase)this.GetName()).Context().Pages().Store(12u),
                        HitCount = ((TrackerBase)this.GetName()).Context().Pages().Store(13u),
                        MatchTime = ((TrackerBase)this.GetName()).Context().Pages().Store(17u)
                    };
                    ((Context<AnalyticsMediator>)this).GetTransform().Send(new SelectionMessage
                    {
                        Selection = gameplayEvent
                    });
                }
            }
            catch (Exception exception)
            {
                Log.Error(Messages2.AnalyticsLogTag(), Messages2.GameplayEventError(), new[]
                {
                    exception
                });
            }
        }
        /// <summary>
        /// Reads an id from the item tracker's volume and returns the store value held under that
        /// id, which Track records as the level.
        /// </summary>
        public long GetLevel()
        {
            uint id = ((Context<AnalyticsMediator>)this).GetSettings().Get<ItemTracker>().GetVolume();
            return ((TrackerBase)this.GetName()).Context().Pages().Store(id);
        }
        /// <summary>
        /// Appends every category with the part format, then every parameter in the dictionary's
        /// enumeration order. Numeric values use the pair format with their key, and other values
        /// use the part format with the value alone. For categories A and B with Name "x" and level
        /// "3", the name holds A, B, x and a level pair.
        /// </summary>
        private string BuildEventName(Dictionary<string, string> parameters, string[] categories)
        {
            System.Text.StringBuilder stringBuilder = new System.Text.StringBuilder(256);
            for (int index = 0; index < categories.Length; index++)
            {
                stringBuilder.AppendFormat(Messages2.EventNamePartFormat(), categories[index]);
            }
            foreach (KeyValuePair<string, string> parameter in parameters)
            {
                if (TypeUtil.IsNumeric(parameter.Value))
                {
                    stringBuilder.AppendFormat(Messages2.EventNamePairFormat(), parameter.Key, parameter.Value);
                }
                else
                {
                    stringBuilder.AppendFormat(Messages2.EventNamePartFormat(), parameter.Value);
                }
            }
            // Drops the last appended character. Every caller passes at least one category, so the
            // builder is never empty at this point.
            return stringBuilder.Remove(stringBuilder.Length - 1, 1).ToString();
        }
        private string JoinCategories(string[] categories)
        {
            return string.Join(Messages2.CategorySeparator(), categories);
        }
        /// <summary>
        /// The key is the categories joined by the separator, with the id parameter appended after
        /// one more separator when present. For categories A and B and id 5205, the key is A, B and
        /// 5205 joined that way. TryGetValue leaves token null on a miss.
        /// </summary>
        private string LookupPriceToken(Dictionary<string, string> parameters, string[] categories)
        {
            string str = string.Join(Messages2.CategorySeparator(), categories);
            if (parameters.ContainsKey(Messages2.IdParameter()))
            {
                str = str + Messages2.CategorySeparator() + parameters[Messages2.IdParameter()];
            }
            string token;
            this.priceTokens.TryGetValue(str, out token);
            return token;
        }
    }
    /// <summary>
    /// Counts purchase-related actions into named metrics and sends every metric as a
    /// SelectionMessage when a HUD start request arrives.
    /// </summary>
    internal sealed class ItemCraftingMediator : ViewMediator<ItemCraftingMediator>
    {
        private const string SubLevelCraftingBoostMetric = "HCBoostSubLevelCraftingProduction";
        private const string MarketOffersBoostMetric = "HCBoostMarketOffers";
        private const string ProductionBoostMetric = "HCBoostProduction";
        private const string ConstructionBoostMetric = "HCBoostConstruction";
        private const string ExchangeOffersMetric = "HCBoughtExchangeOffers";
        private const string PearlsOffersMetric = "HCBoughtPearlsOffers";
        private const string FakeDeedsMetric = "HCBoughtFakeDeeds";
        private const string RealDeedsMetric = "SCBoughtRealDeeds";
        private const string PremiumBuildingsMetric = "HCBoughtPremiumBuildings";
        private static readonly uint CostOwnerId = 13u;
        private static readonly uint SpecialOwnerId = 6357u;
        private static readonly uint RequiredLinkId = 3218u;
        /// <summary>
        /// Running totals keyed by metric name, with at most one MetricEvent per name; all access
        /// locks on this dictionary.
        /// </summary>
        private readonly Dictionary<string, MetricEvent> metrics = new Dictionary<string, MetricEvent>();
        public override void Activate()
        {
            ((Context<ItemCraftingMediator>)this).GetContext().Attach(this, new string[]
            {
                EventKey<PeerUpdateMessage>.Key,
                EventKey<ItemWithTagMessage>.Key,
                EventKey<Hud.StartRequest>.Key
            });
        }

        /// <summary>
        /// When nothing subscribes to SelectionMessage, nothing is counted or flushed, and totals
        /// from earlier calls stay in place.
        /// </summary>
        public override void HandleMessage(IMessage message)
        {
            if (!((Context<ItemCraftingMediator>)this).GetTransform().HasSubscribers(EventKey<SelectionMessage>.Key))
            {
                return;
            }
            if (message.GetKey() == EventKey<PeerUpdateMessage>.Key)
            {
                PeerUpdateMessage update = message as PeerUpdateMessage;
                this.OnPeerUpdate(update.Detail, update.Kind);
                return;
            }
            if (message.GetKey() == EventKey<ItemWithTagMessage>.Key)
            {
                ItemWithTagMessage tagged = message as ItemWithTagMessage;
                // Only tagged messages with a count of zero are tracked; any other count is
                // ignored.
                if (tagged.count == 0)
                {
                    this.TrackItem(tagged.item, tagged.source);
                    return;
                }
            }
            else if (message.GetKey() == EventKey<Hud.StartRequest>.Key)
            {
                this.FlushMetrics();
            }
        }
        /// <summary>
        /// Checks rules in order and adds at most one count per item. Id 7799 comes first, then
        /// Exchange, then Pearls. After those comes a Boost bonus with an empty label, split by
        /// market source, chunk owner or block owner. Items that match none of these, or have a
        /// null bonus, add nothing.
        /// </summary>
        private void TrackItem(Unit unit, QuantifiedNode source)
        {
            Component2 component = unit.GetBonus();
            if (null != component)
            {
                if (component.Id == 7799u)
                {
                    this.AddMetric(Messages2.SpecialItemMetric(), 1L);
                    return;
                }
                if (component.Category == ShortcutKey.Exchange)
                {
                    this.AddMetric(Messages2.ExchangeMetric(), 1L);
                    return;
                }
                if (component.Category == ShortcutKey.Pearls)
                {
                    this.AddMetric(Messages2.PearlsMetric(), 1L);
                    return;
                }
                if (component.Category == ShortcutKey.Boost && string.IsNullOrEmpty(component.Label))
                {
                    // A market source counts under the owner metric when the bonus owner's id is
                    // SpecialOwnerId, and under the general market metric otherwise.
                    if (null != source && source.GetNode().Category == ShortcutKey.Market)
                    {
                        if (component.GetOwner().Id == SpecialOwnerId)
                        {
                            this.AddMetric(Messages2.MarketOwnerMetric(), 1L);
                            return;
                        }
                        this.AddMetric(Messages2.MarketSourceMetric(), 1L);
                        return;
                    }
                    else
                    {
                        if (component.GetOwner() is ChunkRef)
                        {
                            // The link with RequiredLinkId is looked up on the owner's own owner;
                            // the chunk counts only when the bonus's tags contain that link.
                            LinkedNode link = component.GetOwner().GetOwner().Section5().Find(RequiredLinkId);
                            if (component.Tags2().Contains(link))
                            {
                                // Within that, a secondary node owned by CostOwnerId selects the
                                // cost metric instead of the plain chunk metric.
                                if (Enumerables.Any(component.GetSecondaryNodes(), (CostedNode cost) => cost.GetOwner().Id == CostOwnerId))
                                {
                                    this.AddMetric(Messages2.ChunkCostMetric(), 1L);
                                    return;
                                }
                                this.AddMetric(Messages2.ChunkMetric(), 1L);
                                return;
                            }
                        }
                        else
                        {
                            // Block owners count only when a secondary node is owned by
                            // CostOwnerId; there is no plain block metric.
                            if (component.GetOwner() is Block)
                            {
                                if (Enumerables.Any(component.GetSecondaryNodes(), (CostedNode cost) => cost.GetOwner().Id == CostOwnerId))
                                {
                                    this.AddMetric(Messages2.BlockCostMetric(), 1L);
                                }
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Counts a building only for a progress event on a timed node whose kind is Building, that
        /// has at least one path node and whose kind id differs from its parent's id.
        /// </summary>
        private void OnPeerUpdate(global::Core.Context context, Entity entity)
        {
            if (context is ProgressEvent)
            {
                TimedNode node = entity as TimedNode;
                if (null != node && node.GetKind().Category == ShortcutKey.Building && 0 < node.GetPathNodes().Count && node.GetKind().Id != node.GetParent().Id)
                {
                    this.AddMetric(Messages2.BuildingMetric(), 1L);
                }
            }
        }

        /// <summary>
        /// The first call for a name creates its MetricEvent at zero before adding; the lock keeps
        /// concurrent callers from losing increments. For example, two calls with name X and amount
        /// 1 leave one event for X with Amount 2.
        /// </summary>
        private void AddMetric(string name, long amount)
        {
            Dictionary<string, MetricEvent> sync = this.metrics;
            Monitor.Enter(sync);
            try
            {
                MetricEvent metric;
                if (!this.metrics.TryGetValue(name, out metric))
                {
                    metric = new MetricEvent
                    {
                        Metric = name
                    };
                    this.metrics.Add(name, metric);
                }
                metric.Amount += amount;
            }
            finally
            {
                Monitor.Exit(sync);
            }
        }

        /// <summary>
        /// Sends one message per metric and then clears the totals, so the next period starts from
        /// zero. If a send throws, Clear is skipped and the totals are kept, and the error is
        /// logged.
        /// </summary>
        private void FlushMetrics()
        {
            try
            {
                Dictionary<string, MetricEvent> sync = this.metrics;
                Monitor.Enter(sync);
                try
                {
                    foreach (KeyValuePair<string, MetricEvent> current in this.metrics)
                    {
                        ((Context<ItemCraftingMediator>)this).GetTransform().Send(new SelectionMessage
                        {
                            Selection = current.Value
                        });
                    }
                    this.metrics.Clear();
                }
                finally
                {
                    Monitor.Exit(sync);
                }
            }
            catch (Exception exception)
            {
                Log.Error(Messages2.AnalyticsLogTag(), Messages2.MetricFlushError(), new[]
                {
                    exception
                });
            }
        }
    }
}
