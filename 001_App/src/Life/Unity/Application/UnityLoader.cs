/*
 * Drives the application lifecycle by forwarding Unity callbacks (Awake, Start, Update,
 * LateUpdate, focus, quit) to each brick in constructor order, and routes every caught exception
 * to HandleError tagged with the callback that threw. A private State value moves from loading to
 * ViewLoaded2 once every mediator in a loaded group has raised Ended and every brick accepts
 * OnLoaded; focus changes then toggle Paused and Resumed. Shutdown takes two steps:
 * SetShuttingDown marks the request, and the next Update starts a coroutine that quits 0.4 seconds
 * later. Loading steps get keys from an atomic counter, and bricks are told when each step is
 * registered and unregistered.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Threading;
using Algorithms;
using App.Actions;
using App.Scenes;
using Commands;
using Configuration;
using Core;
using Game2;
using Hud;
using Logging;
using Sessions;
using TutorialSteps;
using Views;
using UnityEngine;

namespace Life.Unity.Application
{
	/// <summary>
	/// 로더 클래스
	/// </summary>
	public abstract class UnityLoader
	{
		#region Unity 구현에 의존적인 것들

		/// <summary>
		/// The frame rate used while loading; the targetFrameRate passed to the constructor is
		/// stored and applied only after the view graph has loaded.
		/// </summary>
		private const int NormalTargetFrameRate = 300;

		/// <summary>
		/// Passed to HandleError to show which lifecycle callback raised the exception; the values
		/// are sequential, not separate bits.
		/// </summary>
		[Serializable, Flags]
		[Obfuscation(Exclude=true)]
		public enum ErrorSource
		{
			Unknown = 0,
			Awake,
			Start,
			ViewLoaded,
			Update,
			LateUpdate,
			Pause,
			Resume,
			Shutdown,
			MonoBehaviour
		}

		/// <summary>
		/// Declaration order matters: IsActive is true for ViewLoaded2 through Paused (ViewLoaded2,
		/// Resumed, Paused), and IsShuttingDown is true for ShutdownRequested and ShuttingDown, so
		/// reordering changes both checks.
		/// </summary>
		[Serializable]
		public enum State
		{
			Uninitialized,
			Configured,
			ViewLoaded2,
			Resumed,
			Paused,
			Suspended,
			ShutdownRequested,
			ShuttingDown,
		}

		/// <summary>
		/// Its Host is stored in the settings as the client version and its Port as the asset
		/// version.
		/// </summary>
		public readonly ClientSettings AppVersion;
		public readonly Localizer Settings;
		public readonly MonoBehaviour HostBehaviour;
		public readonly Host Hub;
		public readonly Life.Model.IApplicationContext AppContext;

		private readonly int _normalTargetFrameRate;
		/// <summary>
		/// The params array from the constructor; its order is the order in which every callback
		/// reaches the bricks.
		/// </summary>
		private readonly IEnumerable<UnityLoaderBrickBase> _brickBases;
		/// <summary>
		/// Set when focus returns and consumed by the next Update, so the hub request there runs
		/// once per focus gain.
		/// </summary>
		private bool _firstFocusGained;
		/// <summary>
		/// Incremented atomically, so the first loading-step key is 1.
		/// </summary>
		private Int64 _loaderStepKey;
		State _state;

		/// <summary>
		/// Written every Update unless the state is Suspended; LateTicker is written every
		/// LateUpdate; ActiveTicker only while IsActive.
		/// </summary>
		public readonly CallbackScheduler UpdateTicker = new CallbackScheduler();
		public readonly CallbackScheduler LateTicker = new CallbackScheduler();
		public readonly TapDetector ActiveTicker = new TapDetector();
		public readonly SettingsManager SettingsLookup = new SettingsManager(new IStringMatcher[] { new PlayerPrefsStore() });

		/// <summary>
		/// Modules added through AddModule, disposed in OnApplicationQuit.
		/// </summary>
		private readonly List<CacheBase> _loaderModuleCollection = new List<CacheBase>();
		/// <summary>
		/// Maps a group name to its mediators still loading; LoadMediators adds with
		/// Dictionary.Add, so loading the same group name twice throws.
		/// </summary>
		private readonly Dictionary<string, MediatorGroup> _mediatorGroupCollection = new Dictionary<string, MediatorGroup>();

		#endregion

		/// <summary>
		/// Called on every Update frame that is not shutting down, right after
		/// SettingsLookup.Flush.
		/// </summary>
		protected abstract void Configure();

		protected abstract void HandleError(ErrorSource source, Exception exception);

		protected State GetState()
		{
			return this._state;
		}

		protected void SetState(State state)
		{
			this._state = state;
		}

		/// <summary>
		/// Both arguments are null-checked before use; bricks get Init only at the end, after the
		/// logger, localizer, locale and labels are set up.
		/// </summary>
		protected UnityLoader(Life.Model.IApplicationContext applicationContext,
			MonoBehaviour monoBehaviourAdapter, int targetFrameRate, string[] packagePathCollection, params UnityLoaderBrickBase[] bricksBase)
		{
			if (applicationContext == null)
				throw new ArgumentNullException("applicationContext");
			if (null == monoBehaviourAdapter)
				throw new ArgumentNullException("monoBehaviourAdapter");

			this.HostBehaviour = monoBehaviourAdapter;
			this._normalTargetFrameRate = targetFrameRate;
			this._brickBases = bricksBase;
			this.Hub = ResourceLoader.CreateLogger(this.UpdateTicker);
			this.Settings = ResourceLoader.LoadByteBundle();
			this.AppContext = applicationContext;
			this.AppVersion = this.AppContext.GetVersion();

			// A stored non-empty Locale setting wins; otherwise the context supplies a locale,
			// given Localizer.DefaultLocale as its fallback.
			var locale = this.SettingsLookup.GetValue(Life.Model.Setting.Locale) as string;
			if (string.IsNullOrEmpty(locale))
				locale = this.AppContext.GetLocale(Localizer.DefaultLocale);

			// Supported locales are set before the culture so that SetCulture can check against
			// them.
			this.Settings.SetSupportedLocales(packagePathCollection);
			this.Settings.SetCulture(locale);

			Log.Notice(Tag.Localization, this.Settings.GetTwoLetterLanguage(), this.Settings.GetCultureSuffix());

			this.Settings.AddFormatter(new MessageFormatter());
			// Null title and client version are replaced by placeholder text so the settings
			// always hold a string.
			this.Settings.GetSettings().SetValue("타이틀", applicationContext.GetApplicationLabel()
				?? "APP TITLE MISSING");
			this.Settings.GetSettings().SetValue("클라이언트 버전", this.AppVersion.Host
				?? "CLIENT VERSION NOT EXIST");
			this.Settings.GetSettings().SetValue("에셋 버전", this.AppVersion.Port);

			// High background loading priority and 300 fps stay in effect until HandleViewLoaded
			// restores the normal frame rate.
			UnityEngine.Application.backgroundLoadingPriority = UnityEngine.ThreadPriority.High;
			UnityEngine.Application.targetFrameRate = UnityLoader.NormalTargetFrameRate;

			// 부트스트래핑.
			foreach (var brickBase in this._brickBases)
				brickBase.Init(this);
		}

		public bool IsActive()
		{
			return (this._state >= State.ViewLoaded2 && this._state <= State.Paused);
		}

		/// <summary>
		/// True for every state except Paused, including Uninitialized and the shutdown states.
		/// </summary>
		public bool IsFocused()
		{
			return (this._state != State.Paused);
		}

		public bool IsShuttingDown()
		{
			return (this._state >= State.ShutdownRequested);
		}

		/// <summary>
		/// Only records the request; the actual quit starts on the next Update.
		/// </summary>
		public void SetShuttingDown()
		{
			this._state = State.ShutdownRequested;
		}

		#region Unity overrides

		[Obfuscation(Exclude = true)]
		public void Awake()
		{
			// The loop is inside the try, so a brick that throws keeps the bricks after it from
			// getting OnAwake.
			try {
				// awake
				foreach (var brick in this._brickBases)
					brick.OnAwake();
			} catch (Exception e) {
				this.HandleError(ErrorSource.Awake, e);
			}
		}

		[Obfuscation(Exclude = true)]
		public void Start()
		{
			try {
				lock (this._brickBases) {
					foreach (var brick in this._brickBases)
						brick.OnLoad();
				}
			} catch (Exception e) {
				this.HandleError(ErrorSource.Start, e);
			}
		}

		/// <summary>
		/// A ShutdownRequested state is turned into ShuttingDown here, so the delayed quit is
		/// started once; once ShuttingDown, Update does nothing.
		/// </summary>
		[Obfuscation(Exclude = true)]
		public void Update()
		{
			//출시 시점인지, 자원반납 시점인지에 따라 업데이트 처리 방식이 다르기 때문 
			if (this._state == State.ShuttingDown)
				return;

			try {
				var delta = Time.deltaTime;

				if (this._state == State.ShutdownRequested) {
					this._state = State.ShuttingDown;
					this.HostBehaviour.StartCoroutine(this.DelayedQuit());
				} else {
					this.SettingsLookup.Flush();
					this.Configure();

					// Bricks get OnActiveUpdate only in ViewLoaded2, Resumed or Paused, while
					// UpdateTicker runs in every non-Suspended state, including before loading
					// finishes.
					if (this.IsActive()) {
						this.ActiveTicker.Write(delta);

						foreach (var brickBase in this._brickBases)
							brickBase.OnActiveUpdate(delta);
					}

					if (this._state != State.Suspended)
						this.UpdateTicker.Write(delta);
				}

				// Runs in the first Update after focus returns, even on the frame that starts the
				// shutdown, and sends StopRequest only if still active.
				if (this._firstFocusGained) {
					this._firstFocusGained = false;
					if (this.IsActive()) {
						this.Hub.B().A(new StopRequest());
					}
				}
			} catch (Exception e) {
				this.HandleError(ErrorSource.Update, e);
			}
		}

		[Obfuscation(Exclude = true)]
		public void LateUpdate()
		{
			if (State.ShuttingDown == this._state)
				return;

			try {
				foreach (var brick in this._brickBases)
					brick.OnLateUpdate();

				this.LateTicker.Write(Time.deltaTime);
			} catch (Exception e) {
				this.HandleError(ErrorSource.LateUpdate, e);
			}
		}

		/// <summary>
		/// Ignored unless active, so focus changes during loading or shutdown leave the state
		/// alone.
		/// </summary>
		[Obfuscation(Exclude = true)]
		public void OnApplicationFocus(bool focus)
		{
			if (!this.IsActive())
				return;

			// Losing focus sets Paused and sends StartRequest before the bricks get OnPause.
			if (!focus) {
				try {
					this._state = State.Paused;
					this.Hub.B().A(new StartRequest());

					foreach (var brick in this._brickBases)
						brick.OnPause();
				} catch (Exception e) {
					this.HandleError(ErrorSource.Pause, e);
				}
			} else {
				// Regaining focus sets Resumed and arms the flag that Update consumes.
				try {
					this._state = State.Resumed;
					this._firstFocusGained = true;

					foreach (var brick in this._brickBases)
						brick.OnResume();
				} catch (Exception e) {
					this.HandleError(ErrorSource.Resume, e);
				}
			}
		}

		/// <summary>
		/// WaitForSeconds uses scaled time, so a time scale of zero holds back the quit.
		/// </summary>
		private IEnumerator DelayedQuit()
		{
			yield return new WaitForSeconds(0.4f);
			this.ShutDown();
		}

		public void ShutDown()
		{
			try {
				this.Hub.B().A(new StartRequest());
				foreach (var brick in this._brickBases)
					brick.OnShutdown();
			} catch (Exception e) {
				this.HandleError(ErrorSource.Shutdown, e);
			} finally {
				// Quit is in finally, so the application quits even when a brick's OnShutdown
				// throws.
				UnityEngine.Application.Quit();
			}
		}

		/// <summary>
		/// Has no try/catch: an exception from a brick's OnQuit skips the rest, including module
		/// disposal.
		/// </summary>
		[Obfuscation(Exclude = true)]
		public void OnApplicationQuit()
		{
			foreach (var brick in this._brickBases)
				brick.OnQuit();

			foreach (var m in _loaderModuleCollection)
				m.Dispose();
		}

		#endregion

		#region 모듈 관리 매서드들.

		public void RegisterMediator(ISession mediator, string groupName = null)
		{
			if (mediator == null)
				throw new ArgumentNullException("mediator");

			// constructOnly is false, so this step stays open until HandleViewLoaded unregisters
			// the key that mediator.Activate returns.
			var key = this.RegisterLoadingStep(mediator.GetType(), false);
			mediator.SetId(key);
			// A null group name is stored as the empty string.
			this.Hub.B().AddAs((App.Threading.IEntity)mediator, groupName ?? string.Empty);
		}

		public void LoadMediators(string groupName)
		{
			// Mediators in the hub under this group name, snapshotted into a buffer that
			// HandleViewLoaded shrinks.
			var mediatorCollection = Enumerables.B<ISession>(this.Hub.B().FindAll(groupName));
			var mediatorCollectionA = new ItemBuffer<ISession>(mediatorCollection);

			var mediatorGroup = new MediatorGroup() {
				Mediators = mediatorCollectionA,
				InitialCount = mediatorCollectionA.Count
			};

			// Must be added before GetSettings below, because a mediator may raise Ended at once
			// and HandleViewLoaded looks the group up by the mediator's tag.
			this._mediatorGroupCollection.Add(groupName, mediatorGroup);

			foreach (var mediator in mediatorCollection) {
				mediator.Ended += this.HandleViewLoaded;
				mediator.GetSettings();
			}
		}

		/// <summary>
		/// Calls GetContext on each mediator of the group; the group's dictionary entry is left in
		/// place.
		/// </summary>
		public void UnloadMediators(string groupName)
		{
			var mediatorCollection = Enumerables.B<ISession>(this.Hub.B().FindAll(groupName));

			foreach (var mediator in mediatorCollection)
				mediator.GetContext();
		}

		public Int64 AddModule(CacheBase module)
		{
			if (module == null)
				throw new ArgumentNullException("module");

			this._loaderModuleCollection.Add(module);
			// Uses the constructOnly default, so bricks see this step registered and then
			// unregistered straight away.
			return this.RegisterLoadingStep(module.GetType());
		}

		/// <summary>
		/// Works on the host given as an argument rather than Hub, and only disposes mediators that
		/// implement IDisposable.
		/// </summary>
		public void DisposeMediators(Host mvc, string groupName)
		{
			var mediatorCollection = Enumerables.B<ISession>(mvc.B().FindAll(groupName));
			foreach (var mediator in mediatorCollection) {
				var disposableMediator = mediator as IDisposable;
				if (disposableMediator != null)
					disposableMediator.Dispose();
			}
		}

		private class MediatorGroup
		{
			public ICollection<ISession> Mediators;
			/// <summary>
			/// Float, so the progress division in HandleViewLoaded is floating-point.
			/// </summary>
			public float InitialCount;
		}

		/// <summary>
		/// 로딩스텝을 등록합니다. 이 메서드를 통해서야만 이용할 수 있습니다. 다음 Unregister가 꼭 뒤따라와주어야 합니다.
		/// </summary>
		/// <param name="constructOnly">생성되면 로딩이 끝났다고 판단할 것인지 입니다.</param>
		/// <returns>등록된 로딩스텝의 키 입니다.</returns>
		public Int64 RegisterLoadingStep(Type type, bool constructOnly = true)
		{
			// Interlocked keeps keys unique across threads; with constructOnly each brick gets the
			// register and unregister calls back to back.
			var key = Interlocked.Increment(ref this._loaderStepKey);
			foreach (var brick in this._brickBases) {
				brick.OnRegisterLoadingStep(key);
				if (constructOnly) {
					brick.OnUnregisterLoadingStep(key);
				}
			}
			return key;
		}

		#endregion

		#region Events

		/// <summary>
		/// 그래프 생성이 완료되었을 때, 호출됩니다.
		/// </summary>
		private void HandleViewLoaded(ISession mediator)
		{
			var mediatorCollectionName = string.Empty;
			try {
				mediatorCollectionName = mediator.GetTag();
				// The handler is detached only when the mediator is still pending; a repeated
				// Ended leaves the count unchanged yet reports progress and unregisters again.
				if (this._mediatorGroupCollection[mediatorCollectionName].Mediators.Remove(mediator)) {
					mediator.Ended -= this.HandleViewLoaded;
				}

				var total = this._mediatorGroupCollection[mediatorCollectionName].InitialCount;
				var remain = this._mediatorGroupCollection[mediatorCollectionName].Mediators.Count;
				// Fraction done: with 4 mediators in the group and 3 still pending, (4 - 3) / 4 =
				// 0.25.
				var finished = (total - remain) / total;

				foreach (var brick in this._brickBases) {
					brick.OnUnregisterLoadingStep(mediator.Activate());
					brick.OnUpdateLoadingProgress(mediatorCollectionName, finished);
				}

				// Until every mediator in the group has raised Ended, loading is not finished.
				if (0 < this._mediatorGroupCollection[mediatorCollectionName].Mediators.Count)
					return;

				var loaded = true;

				// Only bricks not yet loaded are asked, and the answer is stored in IsLoaded, so a
				// brick that says true is not asked again when a later group completes.
				foreach (var voilator in
					from brick in this._brickBases
					where !brick.IsLoaded
					select brick)
					if (!(voilator.IsLoaded = voilator.OnLoaded(mediatorCollectionName)))
						loaded = false;

				// Any brick returning false keeps the loader out of ViewLoaded2 until another
				// group completes and asks again.
				if (!loaded)
					return;

				// Restores the frame rate from the constructor and marks the view as loaded before
				// bricks get OnViewLoaded.
				UnityEngine.Application.targetFrameRate = this._normalTargetFrameRate;
				this._state = State.ViewLoaded2;
				this.Hub.A().A(new LevelEndedSignal());

				// 모두 bind 되었을 때 한번 호출.
				foreach (var brick in this._brickBases)
					brick.OnViewLoaded();
			} catch (Exception e) {
				Log.Error(Tag.Model, "[{0}] FAIL TO LOAD VIEW GRAPH", mediator, mediatorCollectionName);
				this.HandleError(ErrorSource.ViewLoaded, e);
			}
		}

		/// <summary>
		/// Component가 Disposed 상태로 넘어가는 시점에 호출됩니다.
		/// </summary>
		public void OnDestroy() { }

		/// <summary>
		/// Component가 Active 상태가 될 때 호출됩니다. Inspector에서 enable을 하거나, MonoBehaviour.SetActiveRecursively 메서드를 호출하여, active 상태가 변경되는 시점입니다. Awake가 호출된 이후 1번붙은 호출됩니다. 
		/// </summary>
		public void OnEnable() { }

		/// <summary>
		/// Component가 Inactive 상태가 될 때 호출됩니다. Inspector에서 disable을 하거나, MonoBehaviour.SetActiveRecursively 메서드를 호출하여, active 상태가 변경되는 시점입니다.
		/// </summary>
		public void OnDisable() { }

		#endregion
	}

	/// <summary>
	/// Every hook is an empty virtual, and OnLoaded returns true, so a brick overrides only the
	/// phases it needs.
	/// </summary>
	public abstract class UnityLoaderBrickBase
	{
		/// <summary>
		/// Set by the loader from OnLoaded's result and checked before asking again.
		/// </summary>
		internal bool IsLoaded;

		#region Unity overrides
		public virtual void Init(UnityLoader unityLoader) { }

		/// <summary>
		/// MonoBehaivor의 Awake에에 대응합니다. 모든 컴포넌트 중, 초기화 우선순위가 높은 기능이 여기서 수행됩니다.
		/// </summary>
		public virtual void OnAwake() { }

		public virtual void OnLoad() { }

		/// <param name="delta">프레임 진행별 시간간격</param>
		public virtual void OnActiveUpdate(float delta) { }

		/// <summary>
		/// 상기 처리들의 후처리 입니다.
		/// </summary>
		public virtual void OnLateUpdate() { }

		/// <summary>
		/// 게임이 다시 foreground에서 진행될 때 호출됩니다.
		/// </summary>
		public virtual void OnResume() { }

		/// <summary>
		/// 게임이 백그라운드로 돌아갈 떄, 호출됩니다.
		/// </summary>
		public virtual void OnPause() { }

		public virtual void OnShutdown() { }

		/// <summary>
		/// 게임이 종료될 때, 호출됩니다.
		/// </summary>
		public virtual void OnQuit() { }
		#endregion

		/// <summary>
		/// Return false to hold back ViewLoaded2; it is asked again each time a mediator group
		/// finishes loading.
		/// </summary>
		public virtual bool OnLoaded(string mediatorGroup) { return true; }

		public virtual void OnViewLoaded() { }

		/// <summary>
		/// Receives the fraction of the group's mediators done, from 0 to 1.
		/// </summary>
		public virtual void OnUpdateLoadingProgress(string mediatorGroup, float progress) {}

		/// <summary>
		/// 로딩시퀀스가 등록되었을 때, 호출됩니다. Unregister가 짝으로 따라와줘야 합니다.
		/// </summary>
		/// <param name="index">로딩시퀀스 식별자</param>
		public virtual void OnRegisterLoadingStep(long index) { }

		/// <summary>
		/// 로딩시퀀스가 해제될 때 호출됩니다. Register의 쌍입니다.
		/// </summary>
		/// <param name="index">로딩시퀀스 식별자</param>
		public virtual void OnUnregisterLoadingStep(long index) { }
	}
}
