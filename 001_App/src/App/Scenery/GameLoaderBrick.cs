/*
 * Starts the game inside a Unity host and builds everything it needs, in stages. Init reads the
 * config, OnAwake opens two coroutine schedulers, and OnLoad starts RunLoadSequence. That
 * coroutine configures modules, registers mediators, waits for a connection check and a sync pass,
 * sends the startup requests, loads the mediators and only then attaches the schedulers to the
 * loader's tickers. ConfigureModules fills fields that later steps read (store, cloudService,
 * widgetManager), so it has to run before RegisterMediators, OnLoaded and the cloud callbacks.
 * OnLoaded reacts only to LoaderKey, and the pause and quit hooks send flush notifications through
 * the hub.
 */
namespace App.Scenery
{
  using System;
  using System.Collections;
  using System.Collections.Generic;
  
  public sealed class GameLoaderBrick : Life.Unity.Application.UnityLoaderBrickBase
  {
    /// <summary>
    /// Assigned in Init; every other member dereferences it, so Init must run before any other
    /// override.
    /// </summary>
    Life.Unity.Application.UnityLoader loader;
    /// <summary>
    /// Taken from loader.Settings; supplies the two-letter language for the formatted URLs and the
    /// localized texts of the connection alert.
    /// </summary>
    global::Core.Localizer localizer;
    bool duplicateReported = false;
    /// <summary>
    /// Loaded in Init from the app context; its flags pick the store, the cloud service, the
    /// optional plugins and mediators, and the exit mode.
    /// </summary>
    Configuration.AppConfig config;
    /// <summary>
    /// Set in ConfigureModules from the first enabled of the two cloud flags; it stays null when
    /// neither is set, and is still passed on to the cloud sync manager and to SyncStatus.
    /// </summary>
    global::Core.IAccountService cloudService;
    /// <summary>
    /// Covers range 0 to 25; AssetLoader queues work on it, and it only gets OnTick calls from the
    /// UpdateTicker once the load sequence ends.
    /// </summary>
    Game2.CoroutineScheduler assetScheduler;
    /// <summary>
    /// Covers range 25 to 25; it is refreshed on every active update, given to SubscriptionHub, and
    /// ticked by the LateTicker after the load sequence ends.
    /// </summary>
    Game2.CoroutineScheduler mainScheduler;
    /// <summary>
    /// Created in ConfigureModules; OnLoaded resizes its camera, so OnLoaded depends on the module
    /// stage having succeeded.
    /// </summary>
    App.Views.WidgetManager widgetManager;
    /// <summary>
    /// Stays null unless one store branch in ConfigureModules matches; null skips the
    /// StateSynchronizer module, and an EventBus instance also enables the payment mediator in
    /// RegisterMediators.
    /// </summary>
    global::Core.ISceneLoader store;
    /// <summary>
    /// Null until the load sequence passes the connection wait; after that it is polled for
    /// IsPaused and LastError, and the cloud setting callbacks use it as the target of their
    /// requests.
    /// </summary>
    SyncStatus syncStatus;
    /// <summary>
    /// Set only by OnConnectionChecked(true) and never reset; RunLoadSequence polls it to leave its
    /// connection wait.
    /// </summary>
    bool connectionReady = false;
    
    /// <summary>
    /// Every mediator is registered, loaded and disposed under this key, and OnLoaded ignores any
    /// other key. The same Messages2 call also names the first widget group in RegisterMediators.
    /// </summary>
    public static readonly string LoaderKey = Text2.Messages2.UB();
    
    /// <summary>
    /// The config is loaded from the parameter before the field is assigned, so this order has no
    /// dependency on this.loader.
    /// </summary>
    public override void Init(Life.Unity.Application.UnityLoader loader)
    {
      this.config = Configuration.AppConfig.Load( loader.AppContext );
      this.loader = loader;
      this.localizer = loader.Settings;
    }
    
    /// <summary>
    /// Both schedulers are created with WorkPriority.Never and get their range before Open. They
    /// receive no ticks until RunLoadSequence attaches them at its end.
    /// </summary>
    public override void OnAwake()
    {
      this.mainScheduler = new Game2.CoroutineScheduler( this.loader.HostBehaviour, Game2.CoroutineScheduler.WorkPriority.Never );
      this.mainScheduler.SetRange( 25, 25 );
      this.mainScheduler.Open();
      this.assetScheduler = new Game2.CoroutineScheduler( this.loader.HostBehaviour, Game2.CoroutineScheduler.WorkPriority.Never );
      this.assetScheduler.SetRange( 0, 25 );
      this.assetScheduler.Open();
    }
    
    /// <summary>
    /// Running on the host behaviour lets the sequence use Unity's timed waits; OnLoad itself
    /// returns at once, while loading continues across frames.
    /// </summary>
    public override void OnLoad()
    {
      this.loader.HostBehaviour.StartCoroutine( this.RunLoadSequence() );
    }
    
    /// <summary>
    /// Only mainScheduler is refreshed here; assetScheduler relies on the ticker alone.
    /// </summary>
    public override void OnActiveUpdate(float deltaTime)
    {
      this.mainScheduler.Refresh();
    }
    
    public override void OnPause()
    {
      this.loader.Hub.GetNotifications().Notify( new Messages.FlushRequest() );
    }
    
    /// <summary>
    /// Disposes every mediator that RegisterMediators placed under LoaderKey.
    /// </summary>
    public override void OnShutdown()
    {
      this.loader.DisposeMediators( this.loader.Hub, LoaderKey );
    }
    
    /// <summary>
    /// Three notifications go out first (flush turned off, toggle, command flush), and only then
    /// are both schedulers reset.
    /// </summary>
    public override void OnQuit()
    {
      this.loader.Hub.GetNotifications().Notify( new Messages.FlushRequest(){Enabled = false} );
      this.loader.Hub.GetNotifications().Notify( new Messages.ToggleRequest() );
      this.loader.Hub.GetNotifications().Notify( new Commands.FlushRequest() );
      this.mainScheduler.Reset();
      this.assetScheduler.Reset();
    }
    
    /// <summary>
    /// Runs the startup stages in a fixed order, with short waits and forced collections between
    /// them. A failing stage stops the coroutine with yield break, so no later stage runs and the
    /// schedulers are never attached to the tickers.
    /// </summary>
    IEnumerator RunLoadSequence()
    {
      // Declared before the first try block; each stage sits in its own try/catch and every yield
      // comes after it, because C# does not allow yield return inside a try block that has a catch
      // clause.
      Commands.ExtendedRequest syncRequest = null;
      
      try
      {
        this.ConfigureModules();
      }
      catch ( Exception moduleError )
      {
        // A module failure is only logged; unlike the connection and startup stages, it does not
        // go through HandleLoadError.
        Log.Error( Text2.Messages2.abB(), moduleError );
        yield break;
      }
      
      // Passing true forces a full collection before the value is returned; the value is
      // discarded, so the call only serves as a clean-up between stages, followed by a 0.1 s wait.
      GC.GetTotalMemory( true );
      yield return new UnityEngine.WaitForSeconds( 0.1f );
      
      try
      {
        // Must follow ConfigureModules, because it reads the store, the widget catalog and the
        // config flags that the module stage set up.
        this.RegisterMediators( GameLoaderBrick.LoaderKey );
      }
      catch ( Exception mediatorError )
      {
        Log.Error( Text2.Messages2.abb(), mediatorError );
        yield break;
      }
      
      GC.GetTotalMemory( true );
      yield return new UnityEngine.WaitForSeconds( 0.1f );
      
      try
      {
        // The loader is cast to Game, and errors from this stage and the two later ones are
        // reported with ErrorSource.Start.
        this.RequestConnection();
      }
      catch ( System.Exception connectionError )
      {
        ( this.loader as Game ).HandleLoadError( Life.Unity.Application.UnityLoader.ErrorSource.Start, connectionError );
        yield break;
      }
      
      // Checks every 0.2 s with no time limit. It ends only when a connection check succeeds;
      // declining the retry alert shuts the loader down instead.
      while ( !this.connectionReady )
      {
        yield return new UnityEngine.WaitForSeconds( 0.2f );
      }
      
      Configuration.DialogRouter registrar = new Configuration.DialogRouter( this.loader );
      // The router's Dispatch is added as a handler of the resolved Notifier before the sync
      // request is sent.
      this.loader.Hub.GetServices().Resolve<Configuration.Notifier>().AddHandler( registrar.Dispatch );
      // The sync request targets the new SyncStatus and uses a SyncPipeline as its origin; the
      // later cloud setting requests reuse the same status with a DefaultPipeline.
      this.syncStatus = new SyncStatus( this.cloudService );
      syncRequest = new Commands.ExtendedRequest();
      syncRequest.Target = this.syncStatus;
      syncRequest.Origin = new Collections.SyncPipeline();
      this.loader.Hub.GetNotifications().Notify( syncRequest );
      
      // Checks at the end of each frame until the sync marks itself paused; only then is LastError
      // meaningful.
      while ( !this.syncStatus.IsPaused )
      {
        yield return new UnityEngine.WaitForEndOfFrame();
      }
      
      // A non-null LastError aborts the load through HandleLoadError, before any startup request
      // is sent.
      if ( this.syncStatus.LastError != null )
      {
        ( this.loader as Game ).HandleLoadError( Life.Unity.Application.UnityLoader.ErrorSource.Start, this.syncStatus.LastError );
        yield break;
      }
      
      try
      {
        // CallbackRequest is registered as a loading step before SendStartupRequests adds its own
        // five steps.
        this.loader.RegisterLoadingStep( typeof ( Messages.CallbackRequest ), true );
        this.SendStartupRequests();
      }
      catch ( System.Exception startupError )
      {
        ( this.loader as Game ).HandleLoadError( Life.Unity.Application.UnityLoader.ErrorSource.Start, startupError );
        yield break;
      }
      
      yield return new UnityEngine.WaitForSeconds( 0.5f );
      
      GC.GetTotalMemory( true );
      
      try
      {
        // Loads the mediators registered under the same key. After this, OnLoaded is expected to
        // be called with LoaderKey.
        this.loader.LoadMediators( GameLoaderBrick.LoaderKey );
      }
      catch ( System.Exception loadError )
      {
        Log.Error( Text2.Messages2.abC(), loadError );
        yield break;
      }
      
      GC.GetTotalMemory( true );
      yield return new UnityEngine.WaitForSeconds( 0.1f );
      // The schedulers get OnTick calls only from here on: assetScheduler per update tick and
      // mainScheduler per late tick.
      this.loader.UpdateTicker.Schedule( new Sessions.CallbackScheduler.TickHandler( this.assetScheduler.OnTick ) );
      this.loader.LateTicker.Schedule( new Sessions.CallbackScheduler.TickHandler( this.mainScheduler.OnTick ) );
    }
    
    /// <summary>
    /// Builds the service modules and fills store, cloudService and widgetManager, in this order:
    /// account session, store, assets, archive, planner, presenter and the remaining sessions.
    /// Later mediators depend on what this method leaves in the fields.
    /// </summary>
    void ConfigureModules()
    {
      // Quality settings come from the config's read-only resolutions before any asset or widget
      // is created.
      Life.Unity.Application.UnityConfig.SetQualitySettings( this.config.Resources.ReadOnlyResolutions() );
      
      // The server URI is assembled from scheme, host and port (the port cast to int); the same
      // construction is repeated for the device login session.
      this.loader.AddModule( new Sessions.AccountSession( this.loader.Hub, ItemTracker.TypeName, this.loader.UpdateTicker, this.loader.SettingsLookup, new System.UriBuilder( this.config.Online.Server.Scheme, this.config.Online.Server.Host, (int)this.config.Online.Server.Port ).Uri, this.config.Online.Server.ServiceKey, this.loader.AppVersion, this.localizer.GetTwoLetterLanguage(), this.loader.AppContext.GetUniqueId() ) );
      
      // Exactly one store is chosen: the three store Enabled flags are tested in order and the
      // first true one wins. The store kind is checked only when all three are false, and if it
      // does not match either, store stays null.
      if ( this.config.Google.Store.Enabled )
      {
        this.store = new App.Actions.GoogleBillingProvider( null );
      }
      else if ( this.config.Amazon.Store.Enabled )
      {
        this.store = new App.Actions.AmazonStore();
      }
      else if ( this.config.Apple.Store.Enabled )
      {
        this.store = new App.Actions.AppleStore();
      }
      else if ( this.config.GetStoreKind() == Configuration.AppConfig.StoreKind.GooglePlay )
      {
        // This branch builds an EventBus with eleven ResetEvents whose ids run from 1 to 11, not
        // in numeric order.
        this.store = new App.Actions.EventBus( Text2.Messages2.tS() , Text2.Messages2.ts() , new List<App.Actions.EventBus.ResetEvent>{
          new App.Actions.EventBus.ResetEvent( 4, Text2.Messages2.tT() , Text2.Messages2.HJ() ),
          new App.Actions.EventBus.ResetEvent( 5, Text2.Messages2.tt() , Text2.Messages2.Hj() ),
          new App.Actions.EventBus.ResetEvent( 6, Text2.Messages2.tU() , Text2.Messages2.HK() ),
          new App.Actions.EventBus.ResetEvent( 1, Text2.Messages2.tu() , Text2.Messages2.HD() ),
          new App.Actions.EventBus.ResetEvent( 2, Text2.Messages2.tV() , Text2.Messages2.Hd() ),
          new App.Actions.EventBus.ResetEvent( 3, Text2.Messages2.tv() , Text2.Messages2.HE() ),
          new App.Actions.EventBus.ResetEvent( 7, Text2.Messages2.tW() , Text2.Messages2.HG() ),
          new App.Actions.EventBus.ResetEvent( 8, Text2.Messages2.tw() , Text2.Messages2.Hg() ),
          new App.Actions.EventBus.ResetEvent( 9, Text2.Messages2.tX() , Text2.Messages2.HH() ),
          new App.Actions.EventBus.ResetEvent( 11, Text2.Messages2.tx() , Text2.Messages2.HC() ),
          new App.Actions.EventBus.ResetEvent( 10, Text2.Messages2.tY() , Text2.Messages2.Hc() ) } );
      }
      
      // Assets load through the asset scheduler, and prefab names get the suffix for the current
      // graphic quality.
      App.Views.AssetLoader assets = new App.Views.AssetLoader( new global::Views.PakBundleProvider( Text2.Messages2.ty() ), this.assetScheduler );
      assets.PrefabSuffix( Life.Unity.Application.UnityConfig.GetGraphicQualitySuffix() );
      Game2.ValueStore<Handlers.QuantifiedNode, Game2.ButterflyBody> viewStore = new Game2.ValueStore<Handlers.QuantifiedNode, Game2.ButterflyBody>();
      // The widget manager starts with the current orthographic size; OnLoaded updates it after
      // the display metrics are refreshed.
      this.widgetManager = new App.Views.WidgetManager( assets, this.loader.ActiveTicker, Life.Unity.Application.UnityConfig.GetOrtographicSize(), Text2.Messages2.tZ() , Text2.Messages2.tz() );
      
      Game2.CameraLayers cameraLayers = new Game2.CameraLayers( new App.Actions.CameraWrapper( UnityEngine.Camera.main, new App.Actions.CameraBounds( new UnityEngine.Vector2( -72f, 15f ), new UnityEngine.Vector2( 77f, -75f ) ), 8f, 16f ) );
      // The store kind enum is cast to uint to pick the report options bundle, which is also
      // passed into the object context.
      uint storeKind = (uint)config.GetStoreKind();
      global::Core.ReportOptions reportOptions = App.Scenes.ResourceLoader.LoadBundle( storeKind );
      global::Core.ObjectContext context = new global::Core.ObjectContext( reportOptions );
      TutorialSteps.AudioServiceAdapter audio = new TutorialSteps.AudioServiceAdapter();
      Configuration.CacheStore cacheStore = App.Scenes.ResourceLoader.LoadConfigTable();
      
      // Keys are added only when encryption is enabled. The secondary pair is added only when both
      // its IV and its key are non-empty, so a half-filled pair is ignored.
      Archive.ArchiveOptions archiveOptions = new Archive.ArchiveOptions( this.loader.AppVersion.Value );
      
      if ( this.config.Encryption.Encrypt )
      {
        archiveOptions.AddKey( this.config.Encryption.EncryptIv, this.config.Encryption.EncryptKey );
        if ( !String.IsNullOrEmpty( this.config.Encryption.SecondaryEncryptIv ) && !String.IsNullOrEmpty( this.config.Encryption.SecondaryEncryptKey ) ) archiveOptions.AddKey( this.config.Encryption.SecondaryEncryptIv, this.config.Encryption.SecondaryEncryptKey );
      }
      
      // The first cloud flag wins if both are set; with neither, cloudService stays null.
      if ( this.config.Google.Cloud.Sync.Enabled == true )
      {
        this.cloudService = new App.Actions.GoogleCloudStore( this.loader.SettingsLookup );
      }
      else if ( this.config.Apple.Cloud.Enabled == true )
      {
        this.cloudService = new App.Actions.AppleCloudStore( this.loader.SettingsLookup );
      }
      
      // The archive combines the settings lookup, a file cache under the persistent data path,
      // remote storage on the resolved Channel, and a cloud sync manager over the chosen cloud
      // service.
      Archive.SettingsArchive archive = new Archive.SettingsArchive( archiveOptions, this.loader.SettingsLookup, new Sessions.FileCache( 4, 2, new[]{ this.loader.AppContext.GetPersistentDataPath(), Text2.Messages2.qW() } ), new RemoteStorage( this.loader.Hub.GetServices().Resolve<Configuration.Channel>() ), new Sessions.CloudSyncManager( new global::Core.IAccountService[]{ this.cloudService } ) );
      // IsContextValid checks each restored context for duplicates; the page size is recorded
      // with each save.
      archive.AddValidator( (global::Core.ObjectContext ctx) => this.IsContextValid( ctx ) );
      archive.AddSizeProvider( (global::Core.ObjectContext ctx) => ctx.Pages().Store( 14 ) );
      // The archive's runtime type becomes a loading step, registered as true like every other
      // step in this class.
      this.loader.RegisterLoadingStep( archive.GetType(), true );
      
      // The planner's clock reads DateTime.UtcNow.Ticks at each call, so it always returns current
      // UTC time.
      this.loader.AddModule( new Sessions.PathPlanner( this.loader.Hub, context, this.loader.UpdateTicker, cacheStore, () => System.DateTime.UtcNow.Ticks, 100 ) );
      
      TutorialSteps.LifePresenter lifePresenter = new TutorialSteps.LifePresenter( this.loader.Hub, this.loader.AppContext, this.loader.LateTicker, assets, reportOptions, context, this.localizer, viewStore, this.widgetManager, cameraLayers, this.loader.SettingsLookup, audio );
      
      this.loader.AddModule( lifePresenter );
      
      // When the presenter's listener fires, BeginShutdown runs.
      lifePresenter.AddListener( () => this.BeginShutdown() );
      
      this.loader.AddModule( new Sessions.CacheSession( this.loader.Hub, ItemTracker.TypeName ) );
      
      this.loader.AddModule( new Sessions.DocumentSession( this.loader.Hub, ItemTracker.TypeName ) );
      // Added only when a store was chosen above.
      if ( this.store != null ) this.loader.AddModule( new Sessions.StateSynchronizer( this.loader.Hub, ItemTracker.TypeName, this.store ) );
      // Holds the optional login plugins; CommandQueue is added only when at least one is enabled.
      List<Configuration.IPlayerController> players = new List<Configuration.IPlayerController>();
      
      if ( this.config.Plugins.Facebook.Enabled )
      {
        // String.Format puts the two-letter language into the URL format's {0}. The last string
        // argument is read from the localizer settings with an as-cast, so a non-string value
        // arrives as null.
        players.Add( new App.Actions.FacebookSession( this.config.Plugins.Facebook.AppId, String.Format( this.config.Plugins.Facebook.UrlFormat, this.localizer.GetTwoLetterLanguage() ), this.config.Plugins.Facebook.Permissions, this.localizer.GetSettings().GetValue( Text2.Messages2.ik() ) as String, false ) );
      }
      
      if ( this.config.Plugins.DeviceLogin.Enabled )
      {
        players.Add( new App.Actions.DeviceLoginSession( new System.UriBuilder( this.config.Online.Server.Scheme, this.config.Online.Server.Host, (int)this.config.Online.Server.Port ).Uri, this.loader.SettingsLookup, this.localizer.Localize( Text2.Messages2.UA() ), this.localizer.Localize( Text2.Messages2.Ua() ), this.localizer.Localize( Text2.Messages2.fm() ), this.localizer.Localize( Text2.Messages2.fL() ) ) );
      }
      
      if ( 0 < players.Count ) this.loader.AddModule( new Sessions.CommandQueue( this.loader.Hub, this.loader.UpdateTicker, null, players ) );
      
      this.loader.AddModule( new Sessions.ItemProcessor( this.loader.Hub, ItemTracker.TypeName ) );
      // The archive built above is handed to StoreSession; this is the only module that receives
      // it.
      this.loader.AddModule( new Sessions.StoreSession( this.loader.Hub, ItemTracker.TypeName, archive ) );
      // SubscriptionHub gets mainScheduler, the scheduler refreshed in OnActiveUpdate.
      this.loader.AddModule( new Sessions.SubscriptionHub( this.loader.Hub, this.mainScheduler ) );
      this.loader.AddModule( new Sessions.ProcessingSession( this.loader.Hub, ItemTracker.TypeName ) );
    }
    
    /// <summary>
    /// Sets global view settings, creates the widget groups and tile lists, then registers every
    /// mediator under loaderKey. Several mediators share the same depth calculators, buttons and
    /// tile lists.
    /// </summary>
    void RegisterMediators( string loaderKey )
    {
      Life.Unity.Application.UnityConfig.IsometricTransform = new App.Threading.ViewportTransform( 2, 1 );
      App.Views.WidgetWindow mainButton;
      App.Views.WidgetWindow primaryButton;
      App.Views.WidgetWindow secondaryButton;
      // The core count sets the performance level: 0 or 1 gives Level1, 2 gives Level2, and
      // anything higher, for example 4 or 8, gives Level3.
      int processorCount = UnityEngine.SystemInfo.processorCount;
      
      if ( processorCount <= 1 ) Life.Unity.Application.UnityConfig.SystemPerformance = Life.Unity.Application.UnityConfig.PerformanceLevel.Level1;
      else if ( processorCount == 2 ) Life.Unity.Application.UnityConfig.SystemPerformance = Life.Unity.Application.UnityConfig.PerformanceLevel.Level2;
      else Life.Unity.Application.UnityConfig.SystemPerformance = Life.Unity.Application.UnityConfig.PerformanceLevel.Level3;
      
      // These five lists are captured by the session factories below and turned into arrays with
      // ToArray each time a factory runs, so a factory sees the list contents at the moment it is
      // called.
      List<App.Views.WidgetWindow> uiTiles = new List<App.Views.WidgetWindow>();
      List<App.Views.WidgetWindow> hudTiles = new List<App.Views.WidgetWindow>();
      List<App.Views.WidgetWindow> worldTiles = new List<App.Views.WidgetWindow>();
      List<App.Views.WidgetWindow> overlayTiles = new List<App.Views.WidgetWindow>();
      List<App.Views.WidgetWindow> menuTiles = new List<App.Views.WidgetWindow>();
      
      // The widget catalog comes from the ContactPresenter service, which must already be
      // registered in the hub.
      App.Views.WidgetManager widgets = this.loader.Hub.GetServices().Resolve<App.Actions.ContactPresenter>().Catalog();
      widgets.CreateWidgetInGroup( Text2.Messages2.UB(), null, null );
      uiTiles.Add( widgets.CreateAndName( Text2.Messages2.UB(), null ) );
      worldTiles.Add( widgets.CreateAndName( Text2.Messages2.UB(), null ) );
      overlayTiles.Add( widgets.CreateAndName( Text2.Messages2.UB(), null ) );
      menuTiles.Add( widgets.CreateAndName( Text2.Messages2.UB(), null ) );
      
      widgets.CreateWidgetInGroup( Text2.Messages2.Ub() , Text2.Messages2.UB() , null );
      widgets.CreateWidgetInGroup( Text2.Messages2.UC() , null , null );
      mainButton = widgets.CreateNamedWidget( Text2.Messages2.Uc() , null );
      uiTiles.Add( widgets.CreateAndName( Text2.Messages2.Uc() , null ) );
      // The three buttons start collapsed; they are passed to ScreenController,
      // PlacementController, DialogWindow and PlayfieldController.
      mainButton.Visibility( App.Views.WidgetWindow.WindowVisibility.Collapsed );
      widgets.CreateWidgetInGroup( Text2.Messages2.UD() , null , null );
      primaryButton = widgets.CreateNamedWidget( Text2.Messages2.Ud() , null );
      uiTiles.Add( widgets.CreateAndName( Text2.Messages2.Ud() , null ) );
      overlayTiles.Add( widgets.CreateAndName( Text2.Messages2.Ud() , null ) );
      primaryButton.Visibility( App.Views.WidgetWindow.WindowVisibility.Collapsed );
      widgets.CreateWidgetInGroup( Text2.Messages2.UE() , null , null );
      secondaryButton = widgets.CreateNamedWidget( Text2.Messages2.Ue() , null );
      secondaryButton.Visibility( App.Views.WidgetWindow.WindowVisibility.Collapsed );
      widgets.CreateWidgetInGroup( Text2.Messages2.UF() , null , null );
      widgets.CreateWidgetInGroup( Text2.Messages2.Uf() , null , null );
      widgets.CreateWidgetInGroup( Text2.Messages2.Il() , null , null );
      widgets.CreateWidgetInGroup( Text2.Messages2.UG() , null , null );
      widgets.CreateWidgetInGroup( Text2.Messages2.Ug() , null , null );
      widgets.CreateWidgetInGroup( Text2.Messages2.Lt() , null , null );
      // ToggleHandler disables this group while an object is placed.
      widgets.CreateWidgetInGroup( Text2.Messages2.LockedControlKey() , null , null );
      hudTiles.Add( widgets.CreateAndName( Text2.Messages2.Ug() , null ) );
      // mainCurve is shared by the marker spawner, tile loader, butterfly controller, decoration
      // spawner and path manager; the other three curves each serve one mediator.
      App.Actions.DepthCalculator mainCurve = new App.Actions.DepthCalculator( new App.Core.FloatRange( 0f, 3600f ), 10f );
      App.Actions.DepthCalculator bandCurve = new App.Actions.DepthCalculator( new App.Core.FloatRange( -0.5f, -0.4f ), 0.01f );
      App.Actions.DepthCalculator zoomCurve = new App.Actions.DepthCalculator( new App.Core.FloatRange( -2f, -1f ), 0.001f );
      App.Actions.DepthCalculator panCurve = new App.Actions.DepthCalculator( new App.Core.FloatRange( -4f, -2f ), 0.001f );
      
      // Built with collection-initializer Add calls, so two equal keys would throw an
      // ArgumentException here.
      var nameOverrides = new Dictionary<string, string>
      {
        { Text2.Messages2.UH(), Text2.Messages2.Uh() },
        { Text2.Messages2.UI(), Text2.Messages2.Ui() },
        { Text2.Messages2.UJ(), Text2.Messages2.Uj() },
        { Text2.Messages2.UK(), Text2.Messages2.Uk() },
        { Text2.Messages2.UL(), Text2.Messages2.Ul() },
        { Text2.Messages2.UM(), Text2.Messages2.Um() },
      };
      
      Game2.TileLoader.SetNameOverrides( nameOverrides );
      this.loader.RegisterMediator( new Features.TaskController(), loaderKey );
      // A null AppId is replaced by an empty string before it is passed on.
      this.loader.RegisterMediator( new App.Scenes.RewardActionFlow( this.config.Apple.AppId ?? String.Empty, -1 ), loaderKey );
      this.loader.RegisterMediator( new Features.PushScheduler( new Hud.Scheduler() ), loaderKey );
      if ( this.config.Plugins.SponsorPay.Enabled ) this.loader.RegisterMediator( new App.Scenes.OfferWallPresenter( new Hud.SponsorPayBridge( this.config.Plugins.SponsorPay.AppId, this.loader.AppContext.GetUniqueId(), this.config.Plugins.SponsorPay.SecurityToken ), this.loader.UpdateTicker ), loaderKey );
      if ( this.config.Plugins.Tapjoy.Enabled ) this.loader.RegisterMediator( new App.Scenes.RewardQueuePresenter( new Hud.TapjoyBridge( this.config.Plugins.Tapjoy.AppId, this.config.Plugins.Tapjoy.SecretKey ) ), loaderKey );
      // Because && short-circuits, SetTag runs only when the rewards plugin is enabled, and the
      // controller is registered only if SetTag also returns true.
      if ( this.config.Plugins.Rewards.Enabled && App.Scenes.TimedRewardController.SetTag( Text2.Messages2.UN() ) ) this.loader.RegisterMediator( new App.Scenes.TimedRewardController( this.config.Plugins.Rewards.RewardId, this.loader.UpdateTicker, Text2.Messages2.Un() , Text2.Messages2.UO() ), loaderKey );
      if ( this.config.Plugins.AndroidId.Enabled ) this.loader.RegisterMediator( new Features.AndroidIdProvider(), loaderKey );
      // Registered only when the store is the EventBus from the store-kind branch; that EventBus
      // is handed over as the payment source.
      if ( this.store is App.Actions.EventBus ) this.loader.RegisterMediator( new Features.PixtelSmsPaymentController( this.store as App.Actions.EventBus, ( session ) => new global::Views.PixtelSmsPaymentDialog( session, Text2.Messages2.Us() ) ), loaderKey );
      if ( this.config.Online.Server.CraftingEnabled ) this.loader.RegisterMediator( new Features.ItemCraftingMediator(), loaderKey );
      // The conflict handler is passed only with the first cloud flag set. The cast on null gives
      // the conditional expression a delegate type, so that branch passes null.
      this.loader.RegisterMediator( new Features.RetryingRequestHandler( Text2.Messages2.Uo() , this.loader.UpdateTicker, this.config.Google.Cloud.Sync.Enabled ? this.OnCloudConflict : ( Action<Archive.SettingRecord> )null ), loaderKey );
      this.loader.RegisterMediator( new App.Views.NetworkResponseHandler( new[]{ Configuration.ConfigKeys.channelKey } ), loaderKey );
      this.loader.RegisterMediator( new Features.DialogManager(), loaderKey );
      
      // A single spawn candidate with a fixed type id, asset path, offset and label.
      List<Features.MarkerSpawner.Candidate> candidates = new List<Features.MarkerSpawner.Candidate>(){
        new Features.MarkerSpawner.Candidate() { TypeId = 9181u , AssetPath = Text2.Messages2.UP() , Config = new Common2.ClientConfig( -3f, 0f, -11f ) , Label = Text2.Messages2.Up() } };
      this.loader.RegisterMediator( new Features.MarkerSpawner( mainCurve, this.loader.ActiveTicker, candidates ), loaderKey );
      this.loader.RegisterMediator( new App.Views.TweenCommand( ( session ) => new App.Views.CameraPanController( session, uiTiles.ToArray() ) ), loaderKey );
      this.loader.RegisterMediator( new App.Views.MoveTweenHandler( ( session ) => new App.Views.TweenDriver( session, hudTiles.ToArray() ) ), loaderKey );
      // The overlay built by this factory uses the world tiles and the range 3661 to 3662.
      this.loader.RegisterMediator( new Features.PurchaseSession( ( session ) => new TutorialSteps.MarkerOverlay( session, worldTiles.ToArray(), new App.Core.FloatRange( 3661f, 3662f ) ), new FilterTreeBuilder() ), loaderKey );
      this.loader.RegisterMediator( new Features.SpawnPointHandler( new Features.SpawnPointCalculator( Text2.Messages2.UQ() , new Common2.ClientConfig( 0f, -1.5f, 0f ) ) ), loaderKey );
      this.loader.RegisterMediator( new App.Views.ViewPresenter( ( session ) => new App.Views.SceneObjectManager( session, panCurve, zoomCurve, menuTiles.ToArray() ), this.loader.UpdateTicker, new ListTreeBuilder() ), loaderKey );
      this.loader.RegisterMediator( new App.Scenes.WorldPresenter( ( App.Scenes.WorldPresenter presenter ) => new App.Scenes.TileViewLoader( presenter, mainCurve, overlayTiles.ToArray() ), ( global::Views.ISession session ) => new App.Views.EventRouter() ), loaderKey );
      // ScreenController and PlacementController share mainButton and the same group name used
      // when that group was created.
      this.loader.RegisterMediator( new App.Views.ScreenController( ( session ) => new Hud.TileMover( session ) , mainButton , Text2.Messages2.UC() , new global::Views.SocialNodeSet() ), loaderKey );
      this.loader.RegisterMediator( new App.Scenes.PlacementController( mainButton , Text2.Messages2.UC() ), loaderKey );
      // The playfield controller gets the secondary button, bandCurve and the range 0 to 3605.
      this.loader.RegisterMediator( new App.Scenes.ToggleHandler( ( toggle ) => new global::Views.PlayfieldController( toggle, secondaryButton, Text2.Messages2.UE() , bandCurve, new App.Core.FloatRange( 0f, 3605f ) ) ), loaderKey );
      this.loader.RegisterMediator( new App.Scenes.ActionDispatcher(), loaderKey );
      this.loader.RegisterMediator( new App.Scenes.WindowController( ( session ) => new global::Views.DialogWindow( session, primaryButton , Text2.Messages2.UD() ), new global::Views.WanderSequence() ), loaderKey );
      
      // Each hint widget receives the help URL from the config at construction.
      App.Scenes.HintController hints = new App.Scenes.HintController( ( App.Scenes.HintController hintHost, Nodes.NodeGroup2 node ) => new global::Views.HudButtonWidget( hintHost, node, config.Online.Links.HelpUrl ) );
      this.loader.RegisterMediator( hints, loaderKey );
      
      App.Scenes.ViewNavigator viewNavigator = new App.Scenes.ViewNavigator( ( App.Scenes.ViewNavigator navigator , string name , Models.Slot slot ) => new Effects.DataView( navigator, name, slot ), ( App.Scenes.ViewNavigator navigator , string name ) => new Effects.CategorizedView( navigator, name ), ( App.Scenes.ViewNavigator navigator , string name ) => new Effects.ItemDetailView( navigator, name ), () => new global::Views.StandardRuleSet() );
      this.loader.RegisterMediator( viewNavigator, loaderKey );
      
      App.Scenes.MarketOffersController offers = new App.Scenes.MarketOffersController( this.loader.UpdateTicker );
      this.loader.RegisterMediator( offers, loaderKey );
      App.Scenes.PartyMemberController partyMembers = new App.Scenes.PartyMemberController( ( session, items, title ) => new global::Views.SelectionDialog( session, items, title ) );
      this.loader.RegisterMediator( partyMembers, loaderKey );
      // Exit mode follows the store flags: the second store flag gives Stay and the third gives
      // Prompt. The first store flag and no flag at all both give Leave.
      Features.ExitNavigator.ExitMode exitMode;
      
      if ( this.config.Amazon.Store.Enabled )
      {
        exitMode = Features.ExitNavigator.ExitMode.Stay;
      }
      else if ( this.config.Apple.Store.Enabled )
      {
        exitMode = Features.ExitNavigator.ExitMode.Prompt;
      }
      else
      {
        exitMode = Features.ExitNavigator.ExitMode.Leave;
      }
      
      Features.ExitNavigator exitNavigator = new Features.ExitNavigator( exitMode );
      this.loader.RegisterMediator( exitNavigator, loaderKey );
      // Stays empty when no settings URL format is configured; otherwise the language code is
      // filled into its {0}.
      string settingsUrl = String.Empty;
      if ( !String.IsNullOrEmpty( this.config.Online.Links.SettingsUrlFormat ) ) settingsUrl = String.Format( this.config.Online.Links.SettingsUrlFormat, this.localizer.GetTwoLetterLanguage() );
      
      // The dialogue option is enabled for two of the store kinds. The cloud setting callback is
      // passed only when the first cloud flag is set, otherwise null.
      App.Scenes.SettingsMenuFlow settingsMenu = new App.Scenes.SettingsMenuFlow( settingsUrl, ( App.Actions.ContactPresenter presenter ) => new global::Views.DialogueSettingPresenter( presenter, new global::Views.DialogueSettingPresenter.DialogueSettingOptions(){ isEnabled = Configuration.AppConfig.StoreKind.Amazon == this.config.GetStoreKind() || Configuration.AppConfig.StoreKind.Reserved == this.config.GetStoreKind() }, Text2.Messages2.UT() ), this.config.Google.Cloud.Sync.Enabled ? ( System.Action<bool> )this.OnCloudSettingChanged : null );
      this.loader.RegisterMediator( settingsMenu, loaderKey );
      App.Scenes.StoryRewardController storyRewards = new App.Scenes.StoryRewardController( new DefaultBehaviorSet() );
      this.loader.RegisterMediator( storyRewards, loaderKey );
      App.Scenes.LevelUpRewardController levelUpRewards = new App.Scenes.LevelUpRewardController( new SimpleBehaviorSet() );
      this.loader.RegisterMediator( levelUpRewards, loaderKey );
      // Maps a panel kind string to a dialogue state or view. The three offer kinds differ only in
      // their ShortcutKey, two kinds share ChoiceDialogueState, and an unknown kind returns null.
      // Comparisons use string ==, which compares by value.
      App.Scenes.PanelHost panelHost = new App.Scenes.PanelHost( ( kind , host , title , node ) => {
          Nodes.MapItem item = node as Nodes.MapItem;
          if ( kind == Text2.Messages2.Ut() ) return new Nodes.OfferDialogueState( host, global::Core.ShortcutKey.Primary, title, item );
          if ( kind == Text2.Messages2.UU() ) return new Nodes.OfferDialogueState( host, global::Core.ShortcutKey.Secondary, title, item );
          if ( kind == Text2.Messages2.Uu() ) return new Nodes.OfferDialogueState( host, global::Core.ShortcutKey.Tertiary, title, item );
          if ( kind == Text2.Messages2.UV() || kind == Text2.Messages2.Uv() ) return new Nodes.ChoiceDialogueState( host, title, item, true );
          if ( kind == Text2.Messages2.UW() ) return new Nodes.PartnerDialogueState( host, title, item );
          if ( kind == Text2.Messages2.Uw() ) return new Nodes.SimpleDialogueState( host, title, item );
          if ( kind == Text2.Messages2.UX() ) return new Effects.ItemListView( host, title, item );
          return null;
        }, new DefaultRules());
      this.loader.RegisterMediator( panelHost, loaderKey );
      TutorialSteps.ScreenActionHandler screenActions = new TutorialSteps.ScreenActionHandler();
      this.loader.RegisterMediator( screenActions, loaderKey );
      this.loader.RegisterMediator( new Features.ReviewGate( this.loader.AppVersion.Value ), loaderKey );
      this.loader.RegisterMediator( new Features.SceneBootstrap( ( global::Views.ISession session ) => new BackgroundLoader( session, new App.Core.FloatRange( 3662f, 3663f ) ) ), loaderKey );
      this.loader.RegisterMediator( new App.Views.ButterflyMediator( ( session ) => new App.Actions.ButterflyController( session, mainCurve ), this.loader.UpdateTicker, new SceneTreeBuilder() ), loaderKey );
      // A new PanelTreeBuilder is created for every call, with the controller and the move set as
      // its two targets.
      this.loader.RegisterMediator( new App.Views.ViewController( ( global::Views.ISession session ) => new App.Views.TimedEntityRegistry( session ), this.loader.UpdateTicker, new ReportTreeBuilder(), ( controller , move ) => {
          PanelTreeBuilder panelBuilder = new PanelTreeBuilder();
          panelBuilder.SetTarget( controller );
          panelBuilder.SetSecondaryTarget( move );
          return panelBuilder;
        } ), loaderKey );
      // Likewise, each call gets a new FormTreeBuilder with subject, blackboard and context set.
      this.loader.RegisterMediator( new App.Views.EntityRef( ( global::Views.ISession session ) => new App.Views.MoveCommandTracker( session ), new ConditionedTreeBuilder(), ( entity , record , effect ) => {
          FormTreeBuilder formBuilder = new FormTreeBuilder();
          formBuilder.SetSubject( entity );
          formBuilder.SetBlackboard( record );
          formBuilder.SetContext( effect );
          return formBuilder;
        } ), loaderKey );
      // The decoration spawner factory captures this one-element name array together with
      // mainCurve.
      string[] prefabNames = new string[]{ Text2.Messages2.Uq() };
      this.loader.RegisterMediator( new Features.DecorationHost( ( global::Views.ISession session ) => new DecorationSpawner( session, mainCurve, prefabNames ) ), loaderKey );
      this.loader.RegisterMediator( new Features.GameStateMediator(), loaderKey );
      Features.PlacementWatcher placementWatcher = new Features.PlacementWatcher( ( global::Views.ISession session ) => new TutorialSteps.PathManager( session, mainCurve ), this.loader.UpdateTicker );
      this.loader.RegisterMediator( placementWatcher, loaderKey );
      Features.DeviceGenerationGate generationGate = new Features.DeviceGenerationGate();
      this.loader.RegisterMediator( generationGate, loaderKey );
      this.loader.RegisterMediator( new App.Scenes.SocialController( Text2.Messages2.UR() ), loaderKey );
      this.loader.RegisterMediator( new App.Scenes.PlayerJoinWatcher( Text2.Messages2.Ur() ), loaderKey );
      this.loader.RegisterMediator( new Features.SessionHandler( Text2.Messages2.US() ), loaderKey );
      this.loader.RegisterMediator( new Features.MenuOpener(), loaderKey );
      this.loader.RegisterMediator( new App.Views.ControllerScope( ( global::Views.ISession session ) => new App.Actions.AudioSettingsController( session, Text2.Messages2.Ux() ) ), loaderKey );
    }
    
    /// <summary>
    /// Sends five requests in a fixed order and registers each request type as a loading step right
    /// after it is sent. The load payload is read from the resolved ItemTracker's counters at call
    /// time.
    /// </summary>
    void SendStartupRequests()
    {
      this.loader.Hub.GetNotifications().Notify( new Messages.StartRequest() );
      this.loader.RegisterLoadingStep( typeof ( Messages.StartRequest ), true );
      this.loader.Hub.GetNotifications().Notify( new Commands.TryLockCommand(){Key = Text2.Messages2.Jg()} );
      this.loader.RegisterLoadingStep( typeof ( Commands.TryLockCommand ), true );
      this.loader.Hub.GetNotifications().Notify( new Messages.LoadRequest(){payload = this.loader.Hub.GetServices().Resolve<ItemTracker>().GetClip().Counters().GetItem()} );
      this.loader.RegisterLoadingStep( typeof ( Messages.LoadRequest ), true );
      this.loader.Hub.GetNotifications().Notify( new Commands.ClearCommand() );
      this.loader.RegisterLoadingStep( typeof ( Commands.ClearCommand ), true );
      this.loader.Hub.GetNotifications().Notify( new Commands.FlushCommand() );
      this.loader.RegisterLoadingStep( typeof ( Commands.FlushCommand ), true );
    }
    
    /// <summary>
    /// Sends a FlagMessage whose callback is OnConnectionChecked, then registers it as a loading
    /// step. It runs again whenever the user picks retry in the connection alert.
    /// </summary>
    void RequestConnection()
    {
      this.loader.Hub.GetNotifications().Notify( new Messages.FlagMessage(){ Callback = this.OnConnectionChecked } );
      this.loader.RegisterLoadingStep( typeof ( Messages.FlagMessage ), true );
    }

    /// <summary>
    /// Returns false for any other key. For LoaderKey it refreshes the display metrics, sets the
    /// camera size range, and registers the tutorial, the message queue, the feature hub and the
    /// selection controller.
    /// </summary>
    public override bool OnLoaded(string key)
    {
      if ( key != LoaderKey ) return false;
      
      App.Actions.ObserverRegistryBase observers = this.loader.Hub.GetObservers();
      Life.Unity.Application.UnityConfig.DisplayMetrics.Refresh();
      this.widgetManager.SetCameraSize( Life.Unity.Application.UnityConfig.GetOrtographicSize() );
      float minInches = 4f;
      float maxInches = 8f;
      // The minimum size grows from 8 toward 12 with the screen size, capped at 12 above. For
      // example, 6 inches gives (6-4)/4 = 0.5, so 8 + 2 = 10; 10 inches caps at 12; 3 inches gives
      // 8 - 1 = 7, since there is no lower clamp.
      float minSize = 8f + ( ( 4f * ( System.Math.Min( 1f, ( Life.Unity.Application.UnityConfig.GetPhysicalSizeInInch() - minInches ) / ( maxInches - minInches ) ) ) ) );
      this.loader.Hub.GetServices().Resolve<App.Actions.ContactPresenter>().Cache().GetCamera().SetSizeRange( minSize, 16f );
      App.Scenes.TutorialManager tutorial = new App.Scenes.TutorialManager();
      // The tutorial is registered without a key, while the feature hub and the selection
      // controller below are registered under LoaderKey. Each one's GetSettings is called after it
      // is registered.
      observers.Register( tutorial );
      tutorial.GetSettings();
      string messagesUrl = String.Empty;
      if ( !String.IsNullOrEmpty( this.config.Online.Links.MessagesUrlFormat ) ) messagesUrl = String.Format( this.config.Online.Links.MessagesUrlFormat, this.localizer.GetTwoLetterLanguage() );
      observers.Register( new App.Scenes.MessageQueueController( messagesUrl ) );
      
      // Feature factories, built per session by the FeatureHub; the third one passes the fixed id
      // 9122.
      List<Func<global::Views.ISession, Features.IFeature>> features = new List<Func<global::Views.ISession, Features.IFeature>>();
      features.Add( ( global::Views.ISession session ) => new TutorialSteps.DialogTrigger( session, ( owner ) => new global::Views.RepositionWindowController( owner, Text2.Messages2.uA() ) ) );
      features.Add( ( global::Views.ISession session ) => new TutorialSteps.ScheduledPrompt( session, ( owner ) => new global::Views.WidgetWindowController( owner, Text2.Messages2.ua() ) ) );
      features.Add( ( global::Views.ISession session ) => new TutorialSteps.OwnershipTrigger( session, 9122 ) );
      Features.FeatureHub featureHub = new Features.FeatureHub( features );
      observers.Register( featureHub, GameLoaderBrick.LoaderKey );
      featureHub.GetSettings();
      Features.SelectionController selection = new Features.SelectionController( this.loader.UpdateTicker );
      observers.Register( selection, GameLoaderBrick.LoaderKey );
      selection.GetSettings();
      return true;
    }
    
    /// <summary>
    /// Sends five notifications in order once the view is loaded, ending with a scale of 300.
    /// </summary>
    public override void OnViewLoaded()
    {
      this.loader.Hub.GetNotifications().Notify( new Messages.StopMessage() );
      this.loader.Hub.GetNotifications().Notify( new Messages.CloseRequest() );
      this.loader.Hub.GetNotifications().Notify( new Messages.ApplyRequest(){Mode = Messages.NotifyKind.Default} );
      this.loader.Hub.GetNotifications().Notify( new Commands.EnableRequest() );
      this.loader.Hub.GetNotifications().Notify( new Messages.ScaleMessage(){Scale = 300f} );
    }
    
    /// <summary>
    /// The flush and the published start request are sent only while the loader is active;
    /// SetShuttingDown is called in both cases.
    /// </summary>
    void BeginShutdown()
    {
      if ( this.loader.IsActive() )
      {
        this.loader.Hub.GetNotifications().Notify( new Messages.FlushRequest() );
        this.loader.Hub.GetObservers().Publish( new Hud.StartRequest() );
      }
      
      this.loader.SetShuttingDown();
    }
    
    /// <summary>
    /// Fails the validation when the context holds more than one rank entry for 110; zero or one
    /// passes. The StopRequest is sent only on the first failure, because duplicateReported is
    /// never cleared.
    /// </summary>
    bool IsContextValid( global::Core.ObjectContext context )
    {
      if ( context.Ranks().GetGroupMembers( 110, false ).Count > 1 )
      {
        if ( !this.duplicateReported )
        {
          this.loader.Hub.GetNotifications().Notify( new Messages.StopRequest() );
          this.duplicateReported = true;
        }
        
        return false;
      }
      
      return true;
    }
    
    /// <summary>
    /// Shows the secondary dialog for the conflicting record. Only a StartEvent result sends the
    /// three follow-up notifications (toggle off, mode Resolved, level started); any other result
    /// does nothing.
    /// </summary>
    void OnCloudConflict( Archive.SettingRecord record )
    {
      Configuration.DialogRouter router = new Configuration.DialogRouter( this.loader );
      router.ShowSecondaryDialog( ( result ) => {
          if ( result is Sessions.StartEvent )
          {
            this.loader.Hub.GetNotifications().Notify( new Messages.ToggleRequest(){Enabled = false} );
            this.loader.Hub.GetNotifications().Notify( new Messages.SetModeRequest(){Mode = Archive.SendStatus.Resolved} );
            this.loader.Hub.GetNotifications().Notify( new Game2.LevelStartedSignal() );
          }
        }
        , record
        );
    }
    
    /// <summary>
    /// Turning the setting on asks for confirmation first, and OnResyncConfirmed sends the request.
    /// Turning it off sends the same request to syncStatus at once.
    /// </summary>
    void OnCloudSettingChanged( bool enabled )
    {
      if ( enabled )
      {
        new Configuration.DialogRouter( this.loader ).ShowPlainDialog( this.OnResyncConfirmed );
        return;
      }
      
      this.loader.Hub.GetNotifications().Notify( new Commands.ExtendedRequest(){Target = this.syncStatus, Origin = new Collections.DefaultPipeline(), Context = new Sessions.CompleteEvent()} );
    }
    
    /// <summary>
    /// Only a StartEvent result sends the request; any other dialog result leaves the sync as it
    /// is.
    /// </summary>
    void OnResyncConfirmed( global::Core.Context result )
    {
      if ( result is Sessions.StartEvent )
      {
        this.loader.Hub.GetNotifications().Notify( new Commands.ExtendedRequest(){Target = this.syncStatus, Origin = new Collections.DefaultPipeline(), Context = new Sessions.CompleteEvent()} );
      }
    }
    
    /// <summary>
    /// When the check fails, it shows a native alert with four localized texts. Positive retries
    /// the check, Negative shuts the loader down, and any other choice does nothing, so
    /// connectionReady stays false and the load sequence keeps waiting.
    /// </summary>
    void OnConnectionChecked( bool connected )
    {
      if ( !connected )
      {
        new Hud.NativeAlertDialog( this.localizer.GetMessage( Text2.Messages2.UY() ), this.localizer.GetMessage( Text2.Messages2.Uy() ), true, this.localizer.GetMessage( Text2.Messages2.UZ() ), this.localizer.GetMessage( Text2.Messages2.Uz() ), String.Empty, ( choice ) => {
            switch ( choice )
            {
              case Hud.NativeAlertDialog.AlertResult.Positive: this.RequestConnection(); break;
              case Hud.NativeAlertDialog.AlertResult.Negative: this.loader.ShutDown(); break;
              default: break;
            }
          } ).Show();
      }
      else
      {
        this.connectionReady = true;
      }
    }
  }
}
