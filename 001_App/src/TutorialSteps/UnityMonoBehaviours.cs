/*
 * Connects Unity scene objects and input to a simulation layer through small adapters that share
 * no state with each other. Two MonoBehaviours hold prefabs or give a renderer its own material
 * copy with a chosen render queue. A pooled scheduler runs each task as a coroutine on its owning
 * MonoBehaviour and dispatches pending work once per tick, while a worker pool batches incoming
 * deliverables and can sleep to fill out a timing window before handing the batch on. A presenter
 * builds the simulation, registers level start and end handlers and a tick callback, and undoes
 * these in Dispose. The rest turns touch or mouse input into tap and drag results, maps sprite
 * names to indices, guards audio calls, and routes typed component messages to context operations
 * through rule nodes.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

using LifeInput = UnityEngine.Input;

public partial class LifeViewMonoBehaviour
{
	/// <summary>
	/// Only holds an inspector-assigned prefab array; no behaviour is defined on it.
	/// </summary>
	public class UnityCopyComponentPrefabsBase : MonoBehaviour
	{
		public GameObject[] Prefabs;
	}

	// Set the render queue
	public class UnitySetRenderQueueBase : MonoBehaviour
	{
		/// <summary>
		/// Read once in Start, so changing it afterwards has no effect on the material already
		/// created. 3000 matches Unity's Transparent queue value.
		/// </summary>
		public int RenderQueue = 3000;
		/// <summary>
		/// Material created in Start and owned by this component; OnDestroy destroys it.
		/// </summary>
		Material m_Material = null;

		/// <summary>
		/// Uses the Renderer on this GameObject if there is one. Otherwise it uses the renderer of
		/// a ParticleSystem found by the helper. With neither, nothing is changed.
		/// </summary>
		private void Start()
		{
			Renderer renderer = GetComponent<Renderer>();
			if(null == renderer)
			{
				//charge_effect need find renderer from particle system
				ParticleSystem sys = Life.Unity.Utility.UnityComponentHelper.FindComponent<ParticleSystem>(this, true);
				if(null != sys)
				{
					renderer = sys.GetComponent<Renderer>();
				}
			}

		if (null != renderer)
			{
				// Copies sharedMaterial so the queue change affects only this renderer and not
				// every object that uses the same material asset.
				m_Material = new Material(renderer.sharedMaterial);
				m_Material.renderQueue = RenderQueue;
				renderer.material = m_Material;
			}
		}
	
		/// <summary>
		/// Materials created with new are not released together with the GameObject, so the copy
		/// from Start is destroyed here.
		/// </summary>
		void OnDestroy()
		{
			if(null != m_Material)
			{
				UnityEngine.Object.Destroy(m_Material);
			}
		}
	}

	// Animation wrap mode enum
	public enum AnimationWrapMode
	{
		/// <summary>
		/// DEFAULT is the first member, so it is the value a serialized field such as
		/// SpriteSheet.WrapMode gets when nothing else is set.
		/// </summary>
		DEFAULT,
		LOOP,
		PINGPONG,
		CLAMP,
		ONCE
	}
	
}

namespace TutorialSteps
{
	/// <summary>
	/// Work item whose work runs as a Unity coroutine. StartWorker starts it at most once, and
	/// IsReady clears the handle so a later StartWorker can start it again.
	/// </summary>
	public sealed class CoroutineTask : App.Core.WorkItemBase
	{
		/// <summary>
		/// Static, so it is shared by every instance. It is raised only when a new coroutine is
		/// actually started, not on repeated StartWorker calls.
		/// </summary>
		public static Int64 StartCount = 0;
		private Coroutine coroutine;
	
		protected override bool StartWorker()
		{
			// A non-null handle means a coroutine is already running, so the call returns true
			// without starting a second one.
			if (coroutine == null)
			{
				StartCount++;
				// Owner() must be a CoroutineScheduler or the cast throws. The coroutine runs on
				// the scheduler's MonoBehaviour, so it stops if that object is destroyed or its
				// GameObject is deactivated.
				coroutine = ((Game2.CoroutineScheduler)this.Owner()).Owner.StartCoroutine(LifeViewMonoBehaviour.CoroutineWorkerRunner.CreateWorkerCoroutine(this));
			}
	
			return true;
		}
	
		/// <summary>
		/// Forgets the coroutine handle and always reports ready.
		/// </summary>
		protected override bool IsReady()
		{
			coroutine = null;
			return true;
		}
		/// <summary>
		/// Accepts every target, null included.
		/// </summary>
		protected override bool AcceptsTarget(Logging.IDeliverable target)
		{
			return true;
		}
	}

}

namespace Game2
{
	/// <summary>
	/// Pool of coroutine tasks bound to one MonoBehaviour. OnTick drives SignalWorker, which
	/// dispatches items through TryDispatch, and Bind executes a job's target.
	/// </summary>
	public class CoroutineScheduler : App.Threading.ObjectPool<TutorialSteps.CoroutineTask>
	{
		private const float DefaultInterval = 0.002f;

		public enum WorkPriority
		{
			Never				= 0x0,
			Low				= 0x1,
			Normal				= 0x2,
			High				= 0x3,
			/// <summary>
			/// Urgent has the same value as High (3), so the two cannot be told apart at run time.
			/// </summary>
			Urgent				= CoroutineScheduler.WorkPriority.High
		};

		public readonly UnityEngine.MonoBehaviour Owner;

		public CoroutineScheduler(UnityEngine.MonoBehaviour owner)
			: this(owner, CoroutineScheduler.WorkPriority.High, 0.002f)
		{
	
		}

		public CoroutineScheduler(UnityEngine.MonoBehaviour owner, CoroutineScheduler.WorkPriority priority)
			: this(owner, priority, 0.002f)
		{
	
		}

		public CoroutineScheduler(UnityEngine.MonoBehaviour owner, float interval)
			: this(owner, CoroutineScheduler.WorkPriority.High, interval)
		{
	
		}

		/// <summary>
		/// Converts milliseconds to seconds, e.g. 16 ms becomes 0.016f.
		/// </summary>
		public CoroutineScheduler(UnityEngine.MonoBehaviour owner, int intervalMs)
			: this(owner, CoroutineScheduler.WorkPriority.High, ((float)intervalMs) / 1000.0f)
		{
	
		}

		/// <summary>
		/// The defaults here are overwritten by the three-argument constructor that every other
		/// constructor chains to.
		/// </summary>
		public CoroutineScheduler.WorkPriority Priority = CoroutineScheduler.WorkPriority.High;
		public float Interval = 0.002f;

		public CoroutineScheduler(UnityEngine.MonoBehaviour owner, CoroutineScheduler.WorkPriority priority, float interval)
			: base(1, 1)
		{
			this.Owner = owner;
			this.Priority = priority;
			this.Interval = interval;
		}

		/// <summary>
		/// deltaTime is ignored; each call gives one dispatch pass.
		/// </summary>
		public void OnTick(float deltaTime)
		{
			this.SignalWorker();
		}

		public override void SignalWorker()
		{
			// Loops while work is pending and stops early once liveCount reaches the size of
			// items.
			while (0 < this.pending.Count)
			{
				if (this.liveCount >= this.items.Count)
				{
					break;
				}

				// The predicate picks entries whose Target() is null, meaning items that have not
				// yet been bound to a target.
				App.Core.WorkItemBase next = Algorithms.Enumerables.C<App.Core.WorkItemBase>(this.items, delegate(App.Core.WorkItemBase entry)
				{
					return null == entry.Target();
				});

				// TryDispatch is called only when the lookup returned an entry.
				if (next != null)
				{
					this.TryDispatch(next);
				}
			}
		}

		public override void Bind(object data)
		{
			// data must be a WorkItemBase or the cast throws. Jobs whose Target() is null are
			// skipped without any action.
			App.Core.WorkItemBase job = (App.Core.WorkItemBase)data;
			if (job.Target() != null)
			{
				job.Target().Execute();
				// HandleItem is skipped only when GetSource() is true and GetLength() is Binary.
				// Execute() runs for every job that has a target.
				if (!job.Target().GetSource() || App.Core.DataKind.Binary != job.Target().GetLength())
				{
					this.HandleItem(job);
				}
			}
		}
	}
}

namespace TutorialSteps
{
	/// <summary>
	/// Worker pool that collects deliverables in an incoming queue and, whenever the base pool has
	/// nothing pending, flushes them as one batch to ContainsAll. Before flushing it may sleep so
	/// that at least waitScale seconds have passed since processing of the window began.
	/// </summary>
	public sealed class PriorityWorkQueue : App.Core.WorkerPool
	{
		/// <summary>
		/// UTC ticks at the first ProcessItem of the current window, or 0 when no window is open.
		/// It is reset by the flush in Remove.
		/// </summary>
		private long windowStartTicks;
		/// <summary>
		/// Length of the window in seconds, which the flush multiplies by 10,000,000 ticks per
		/// second.
		/// </summary>
		private volatile float waitScale;
		/// <summary>
		/// incomingLock guards the incoming queue, and flushLock allows only one thread at a time
		/// to flush.
		/// </summary>
		private readonly object incomingLock = new object();
		private readonly object flushLock = new object();
		private volatile Queue<Logging.IDeliverable> incoming = new Queue<Logging.IDeliverable>();

		public PriorityWorkQueue(System.Threading.ThreadPriority priority)						
			: base(0, priority)
		{

		}

		/// <summary>
		/// For example, 0.05f gives a window of 500,000 ticks, which is 50 ms.
		/// </summary>
		public void SetWaitScale(float scale)
		{
			waitScale = scale;
		}
		protected override void ProcessItem(App.Core.WorkItemBase item)									
		{
			// CompareExchange writes only when the value is 0. The first item of a window records
			// the start time, and later items leave it unchanged.
			System.Threading.Interlocked.CompareExchange(ref windowStartTicks, DateTime.UtcNow.Ticks, 0);
			base.ProcessItem(item);
		}

		/// <summary>
		/// Adds the item, then flushes the whole incoming queue if the base pool has nothing
		/// pending. Always returns true.
		/// </summary>
		public override bool Remove(Logging.IDeliverable item)										
		{
			// A null item is logged and then still enqueued.
			lock (this.incomingLock)
			{
				if (item == null)
				{
					Log.Error(Text2.Messages2.VZ(), Text2.Messages2.Vz());
				}
				this.incoming.Enqueue(item);
			}

			// A second caller waits here while a flush is in progress, but it has already enqueued
			// its item under incomingLock.
			lock (this.flushLock)
			{
				bool isIdle;

				lock (queueLock)
				{
					isIdle = this.pending.Count == 0;
				}

				// When work is still pending, the items stay in incoming for a later call to
				// flush.
				if (isIdle)
				{
					Queue<Logging.IDeliverable> queue;

					lock (this.incomingLock)
					{
						int count = Algorithms.Enumerables.B<Logging.IDeliverable>(this.incoming, delegate(Logging.IDeliverable entry)
						{
							return entry == null;
						});
						
						if (0 < count)
						{
							Log.Error(Text2.Messages2.VZ(), Text2.Messages2.vA() + count);
						}

						// The queue is swapped under the lock, so producers fill a fresh queue
						// (sized to the old count) while this thread works on the old one without
						// holding incomingLock.
						queue = this.incoming;
						this.incoming = new Queue<Logging.IDeliverable>(queue.Count);

						int takenNullCount = Algorithms.Enumerables.B<Logging.IDeliverable>(queue, delegate(Logging.IDeliverable entry)
						{
							return entry == null;
						});

						if (0 < takenNullCount)
						{
							Log.Error(Text2.Messages2.VZ(), Text2.Messages2.va() + takenNullCount);
						}
					}

					// Reads the window start and resets it to 0, so the next ProcessItem opens a
					// new window. If no item was processed since the last flush, the value is 0,
					// usedTicks equals the current tick count, and there is no sleep.
					Int64 nowTicks = System.Threading.Interlocked.Exchange(ref windowStartTicks, 0);

					Int64 spanTicks = (Int64)(waitScale * 10000000.0f);
					Int64 usedTicks = (DateTime.UtcNow.Ticks - nowTicks);
					// For example, with waitScale 0.1 the span is 1,000,000 ticks; if the window
					// started 300,000 ticks ago, 700,000 ticks remain and the thread sleeps 70 ms.
					Int64 remainingTicks = spanTicks - usedTicks;

					if (0 < remainingTicks)
					{
						TimeSpan ts = new TimeSpan(remainingTicks);
						// Sleeps while holding flushLock, so other flushes wait, but enqueuing is
						// not blocked.
						System.Threading.Thread.Sleep(ts);
					}


					int sentNullCount = Algorithms.Enumerables.B<Logging.IDeliverable>(queue, delegate(Logging.IDeliverable entry)
					{
						return entry == null;
					});
					if (0 < sentNullCount)
					{
						Log.Error(Text2.Messages2.VZ(), Text2.Messages2.vB() + sentNullCount);
					}

					base.ContainsAll((IEnumerable<Logging.IDeliverable>)queue);
				}
			}

			return true;
		}
	}
}

namespace Game2
{
	public sealed class LevelStartedSignal : Logging.MessageBase<LevelStartedSignal> { }
}

namespace Views
{
	/// <summary>
	/// When the request arrives it logs a notice and then calls the presenter's registered
	/// listeners.
	/// </summary>
	internal sealed class LevelStartedHandler : App.Threading.CommandHandler
	{
		private readonly TutorialSteps.LifePresenter presenter;

		public LevelStartedHandler(TutorialSteps.LifePresenter presenter)
		{
			this.presenter = presenter;
		}

		public override void A(App.Threading.IRequest request)
		{
			Log.Notice(Text2.Messages2.aDi());
			this.presenter.NotifyListeners();
		}
	}
}

namespace Game2
{
	public sealed class LevelEndedSignal : Logging.MessageBase<LevelEndedSignal> { }
}

namespace Views
{
	/// <summary>
	/// Refreshes the presenter's simulation; listeners are not notified when a level ends.
	/// </summary>
	internal sealed class LevelEndedHandler : App.Threading.CommandHandler
	{
		private readonly TutorialSteps.LifePresenter presenter;

		public LevelEndedHandler(TutorialSteps.LifePresenter presenter)
		{
			this.presenter = presenter;
		}

		public override void A(App.Threading.IRequest request)
		{
			presenter.Simulation.Refresh();
		}
	}

}

namespace TutorialSteps
{
	/// <summary>
	/// Builds and owns a ContactPresenter, registers it with the host, ticks it through the
	/// scheduler, and routes level signals to the two handlers. Dispose reverses each registration.
	/// </summary>
	public sealed class LifePresenter : Commands.CacheBase, IDisposable
	{
		internal readonly App.Actions.ContactPresenter Simulation;
		private readonly Logging.Host host;
		private readonly Sessions.CallbackScheduler scheduler;
		/// <summary>
		/// Multicast delegate; null when it has no subscribers.
		/// </summary>
		private System.Action listeners;

		/// <summary>
		/// Adding the same listener twice makes it run twice, and RemoveListener removes one
		/// occurrence (the last one added).
		/// </summary>
		public void AddListener(System.Action listener)
		{
			this.listeners = (System.Action)System.Delegate.Combine(this.listeners, listener);
		}

		public void RemoveListener(System.Action listener)
		{
			this.listeners = (System.Action)System.Delegate.Remove(this.listeners, listener);
		}

		public LifePresenter(Logging.Host host, Life.Model.IApplicationContext appContext, Sessions.CallbackScheduler scheduler, App.Views.AssetLoader assets, Core.ReportOptions options, Core.ObjectContext objects, Core.Localizer localizer, Game2.ValueStore<Handlers.QuantifiedNode, Game2.ButterflyBody> bodies, App.Views.WidgetManager widgets, Game2.CameraLayers cameraLayers, Configuration.SettingsManager settings, Game2.GJ audio)
		{
			this.host = host;
			this.scheduler = scheduler;
			// The presenter is fully configured before it is registered with the host, scheduled,
			// or reachable from the signal handlers.
			App.Actions.ContactPresenter presenter = new App.Actions.ContactPresenter();
			presenter.SetContacts(assets);
			presenter.A(options);
			presenter.A(objects);
			presenter.A(localizer);
			presenter.SetFields(bodies);
			presenter.SetCatalog(widgets);
			presenter.SetBindings(cameraLayers);
			presenter.SetStore(settings);
			presenter.SetLookups(audio);
			presenter.A(appContext);
			this.Simulation = presenter;
			this.host.a().A(this.Simulation);
			// Tick is scheduled only after Simulation is assigned, because Tick uses it.
			this.scheduler.Schedule(new Sessions.CallbackScheduler.TickHandler(this.Tick));
			this.host.A().A(App.Actions.EventKey<Game2.LevelEndedSignal>.BCc, new Views.LevelEndedHandler(this));
			this.host.A().A(App.Actions.EventKey<Game2.LevelStartedSignal>.BCc, new Views.LevelStartedHandler(this));
		}

		public void Tick(float deltaTime)
		{
			this.Simulation.HandleZoom(deltaTime);
		}

		/// <summary>
		/// Undoes the constructor in reverse: signal handlers, then the tick, then the presenter
		/// registration.
		/// </summary>
		public void Dispose()
		{
			this.host.A().A(new string[]
				{
					App.Actions.EventKey<Game2.LevelEndedSignal>.BCc, 
					App.Actions.EventKey<Game2.LevelStartedSignal>.BCc
				});
			// A new delegate for the same method on the same instance compares equal to the one
			// passed to Schedule.
			this.scheduler.Unschedule(new Sessions.CallbackScheduler.TickHandler(this.Tick));
			this.host.a().a<App.Actions.ContactPresenter>();
			this.listeners = null;
		}

		/// <summary>
		/// The null check is needed because a delegate with no subscribers is null. Listeners run
		/// on whatever thread delivered the level-started request.
		/// </summary>
		internal void NotifyListeners()
		{
			if (this.listeners != null)
			{
				this.listeners();
			}
		}
	}

}
namespace TutorialSteps
{
	/// <summary>
	/// Each Write call reads one frame of touch (iOS/Android) or mouse input and records a tap
	/// result and a drag delta. It then calls the tapped handlers, which can read GetPressKind,
	/// GetPointerScreen and GetPointerWorld.
	/// </summary>
	public class TapDetector : Commands.IScalarSink
	{
		public enum PressKind
		{
			None,
			Hit,
			Miss
		}

		public delegate void TapHandler(TapDetector detector, float deltaTime);

		private float pressDuration = 0.2f;
		/// <summary>
		/// Tap limits as fractions of screen size. For example, 0.035 on a 1920x1080 screen allows
		/// 67.2 px horizontally and 37.8 px vertically.
		/// </summary>
		private float hitTolerance = 0.035f;
		private float dragTolerance = 0.04f;
		private float pressTimeLeft;
		/// <summary>
		/// Pointer path length in pixels since the press began.
		/// </summary>
		private float dragDistance;
		/// <summary>
		/// World-space drag delta for this call. It is cleared after the handlers run, so it is
		/// valid only inside the tapped callback.
		/// </summary>
		private Vector3 pointerWorld = Vector3.zero;
		private Vector2 pressStart;
		/// <summary>
		/// True when the press began over something hit by UICamera.Raycast. Such presses are not
		/// dragged.
		/// </summary>
		private bool pressHit;
		private bool pressed;
		private bool dragging;
		private Vector3 lastPointer = Vector3.zero;
		private RaycastHit hit;
		private event TapDetector.TapHandler tapped;
		private TapDetector.PressKind pressKind;
		private Vector2 pointerScreen;

		public Vector3 GetPointerWorld()
		{
			return this.pointerWorld;
		}
		private void SetPointerWorld(Vector3 value)
		{
			this.pointerWorld = value;
		}

		public TapDetector.PressKind GetPressKind()
		{
			return this.pressKind;
		}
		private void SetPressKind(TapDetector.PressKind value)
		{
			this.pressKind = value;
		}
		public Vector2 GetPointerScreen()
		{
			return this.pointerScreen;
		}
		private void SetPointerScreen(Vector2 value)
		{
			this.pointerScreen = value;
		}

		public void AddTapped(TapDetector.TapHandler handler)
		{
			if (handler == null)
			{
				throw new ArgumentNullException(Text2.Messages2.TB());
			}
			this.tapped = (TapDetector.TapHandler)System.Delegate.Combine(this.tapped, handler);
		}
		public void RemoveTapped(TapDetector.TapHandler handler)
		{
			if (handler != null)
			{
				this.tapped = (TapDetector.TapHandler)System.Delegate.Remove(this.tapped, handler);
			}
		}

		/// <summary>
		/// PressKind is reset first, so Hit or Miss lasts only for the call in which the release
		/// happens.
		/// </summary>
		public void Write(float deltaTime)
		{
			this.ResetPress();
			if (UnityEngine.Application.platform == RuntimePlatform.IPhonePlayer || UnityEngine.Application.platform == RuntimePlatform.Android)
			{
				// Any touch count other than one cancels both the press and the drag.
				if (1 == LifeInput.touchCount)
				{
					Touch touch = LifeInput.GetTouch(0);

					if (TouchPhase.Began == touch.phase)
					{
						this.pressHit = this.RaycastUI(touch.position, out hit);
						this.dragging = !this.pressHit;
						this.pressed = true;
						this.pressTimeLeft = this.pressDuration;
						this.pressStart = touch.position;
						this.dragDistance = 0.0f;
						this.lastPointer = touch.position;
					}
					else if (TouchPhase.Ended == touch.phase || TouchPhase.Canceled == touch.phase)
					{
						if (this.IsTap(touch.position))
						{
							TapDetector.PressKind kind = (this.pressHit ? TapDetector.PressKind.Hit : TapDetector.PressKind.Miss);
							this.SetPress(LifeInput.mousePosition, kind);
						}
						this.dragDistance = 0.0f;
					}
					else
					{
						// Moved and Stationary phases reduce the press timer and add the path
						// length travelled.
						this.pressTimeLeft -= touch.deltaTime;
						this.AccumulateDrag();
					}
				}
				else
				{
					this.dragging = false;
					this.pressed = false;
				}
				// UpdateDrag reads GetTouch(0) only while dragging, and the branch above clears
				// dragging when there is not exactly one touch.
				this.UpdateDrag();
			}
			else if (LifeInput.GetMouseButtonDown(0))
			{
				this.pressHit = this.RaycastUI(LifeInput.mousePosition, out hit);
				this.dragging = !this.pressHit;
				this.pressed = true;
				this.pressTimeLeft = this.pressDuration;
				this.pressStart = LifeInput.mousePosition;
				this.dragDistance = 0.0f;
				this.lastPointer = LifeInput.mousePosition;
			}
			else if (LifeInput.GetMouseButtonUp(0))
			{
				if (this.IsTap(LifeInput.mousePosition))
				{
					TapDetector.PressKind kind = (this.pressHit ? TapDetector.PressKind.Hit : TapDetector.PressKind.Miss);
					this.SetPress(LifeInput.mousePosition, kind);
				}
				this.dragDistance = 0.0f;
			}
			else if (LifeInput.GetMouseButton(0))
			{
				// On desktop, Time.deltaTime is used here rather than the deltaTime parameter.
				this.pressTimeLeft -= UnityEngine.Time.deltaTime;
				this.AccumulateDrag();

				// AccumulateDrag must run before UpdateDrag, because UpdateDrag moves lastPointer
				// to the current position.
				this.UpdateDrag();
			}

			// Handlers run on every call, not only on taps, so they must check GetPressKind.
			if (this.tapped != null)
			{
				this.tapped(this, deltaTime);
			}

			this.SetPointerWorld(Vector3.zero);
		}

		private bool RaycastUI(Vector3 screenPosition, out RaycastHit result)
		{
			return UICamera.Raycast(screenPosition, out result);
		}

		/// <summary>
		/// Sets pointerWorld to the world-space delta from lastPointer to the current pointer, then
		/// moves lastPointer to the current pointer.
		/// </summary>
		private void UpdateDrag()
		{
			this.SetPointerWorld(Vector3.zero);
			if (this.dragging)
			{
				if (UnityEngine.Application.platform == RuntimePlatform.IPhonePlayer || UnityEngine.Application.platform == RuntimePlatform.Android)
				{
					if (LifeInput.GetTouch(0).phase != TouchPhase.Began)
					{
						if (LifeInput.GetTouch(0).phase != TouchPhase.Canceled)
						{
							if (LifeInput.GetTouch(0).phase != TouchPhase.Ended)
							{
								this.SetPointerWorld(this.ScreenDeltaToWorld(LifeInput.GetTouch(0).position));
							}
						}
					}
					lastPointer = LifeInput.GetTouch(0).position;
				}
				else
				{
					this.SetPointerWorld(this.ScreenDeltaToWorld(LifeInput.mousePosition));
					lastPointer = LifeInput.mousePosition;
				}
			}
		}
		/// <summary>
		/// Adds the screen distance from lastPointer to the current pointer, e.g. from (100,100) to
		/// (103,104) adds 5.
		/// </summary>
		private void AccumulateDrag()
		{
			if (this.dragging)
			{
				if (UnityEngine.Application.platform == RuntimePlatform.IPhonePlayer || UnityEngine.Application.platform == RuntimePlatform.Android)
				{
					if (LifeInput.GetTouch(0).phase != TouchPhase.Began)
					{
						if (LifeInput.GetTouch(0).phase != TouchPhase.Ended)
						{
							if (LifeInput.GetTouch(0).phase != TouchPhase.Canceled)
							{
								this.dragDistance += new Vector2(
													this.lastPointer.x - LifeInput.GetTouch(0).position.x,
													this.lastPointer.y - LifeInput.GetTouch(0).position.y
												).magnitude;
							}
						}
					}
				}
				else
				{
					this.dragDistance += new Vector2(
										this.lastPointer.x - LifeInput.mousePosition.x,
										this.lastPointer.y - LifeInput.mousePosition.y
									).magnitude;
				}
			
				this.dragDistance += this.GetPointerWorld().magnitude;

			}
		}
		/// <summary>
		/// Scales a pixel delta by world units per pixel, measured from the main camera's screen
		/// corners. For example, a view 20 units wide on 1000 px gives 0.02; moving the pointer
		/// from x=500 to 490 gives 10 * 0.02 = 0.2. Moving right gives a negative x. Requires a
		/// camera tagged MainCamera.
		/// </summary>
		private Vector3 ScreenDeltaToWorld(Vector3 screenPosition)
		{
			Vector3 p1 = Camera.main.ScreenToWorldPoint(Vector3.zero);
			Vector3 p2 = Camera.main.ScreenToWorldPoint(new Vector3(UnityEngine.Screen.width, UnityEngine.Screen.height, 0.0f));
			Vector2 p3 = new Vector2(Mathf.Abs(p1.x - p2.x), Mathf.Abs(p1.y - p2.y));
			Vector2 p4 =  new Vector2(p3.x / UnityEngine.Screen.width, p3.y / UnityEngine.Screen.height);
			Vector3 p5 = this.lastPointer - screenPosition;

			return new Vector3(p5.x * p4.x, p5.y * p4.y, 0.0f);
		}

		/// <summary>
		/// A press over UI counts as a tap if the release is within hitTolerance of the start on
		/// each axis. Other presses compare the total path length with dragTolerance of both the
		/// width and the height, so on 1920x1080 the 43.2 px height limit is the one that applies.
		/// </summary>
		private bool IsTap(Vector2 screenPosition)
		{
			if (!this.pressed)
			{
				return false;
			}
			if (this.pressHit)
			{
				Vector2 vector = this.pressStart - screenPosition;
				return this.hitTolerance > Mathf.Abs(vector.x) / UnityEngine.Screen.width && this.hitTolerance > Mathf.Abs(vector.y) / UnityEngine.Screen.height;
			}
			else
			{
				return this.dragTolerance > Mathf.Abs(this.dragDistance) / UnityEngine.Screen.width && this.dragTolerance > Mathf.Abs(this.dragDistance) / UnityEngine.Screen.height;
			}
		}

		private void ResetPress()
		{
			this.SetPressKind(TapDetector.PressKind.None);
			this.SetPointerScreen(Vector2.zero);
		}
		private void SetPress(Vector2 screenPosition, TapDetector.PressKind kind)
		{
			this.SetPressKind(kind);
			this.SetPointerScreen(screenPosition);
		}
	}
}
namespace Game2
{
	[Serializable]
	public class AtlasEntry
	{
		public UIAtlas Atlas;
		public string SpriteName;
	}

	/// <summary>
	/// Names and Indices are parallel arrays: Names[i] is paired with Indices[i].
	/// </summary>
	[Serializable]
	public class SpriteSheet
	{
		public string ClipName;
		public LifeViewMonoBehaviour.AnimationWrapMode WrapMode;
		public AtlasEntry[] Entries;
		public string[] Names;
		public int[] Indices;
		/// <summary>
		/// Both maps are built on first lookup and never rebuilt, so later edits to Names or
		/// Indices are not seen.
		/// </summary>
		private Dictionary<string, int> indexByName;
		private Dictionary<int, string> nameByIndex;
		/// <summary>
		/// Returns -1 for an unknown name. A null name throws from the Dictionary.
		/// </summary>
		public int GetIndex(string name)
		{
			Dictionary<string, int> map = this.GetIndexMap();
			if (map.ContainsKey(name))
			{
				return map[name];
			}
			return -1;
		}
		public string GetName(int index)
		{
			Dictionary<int, string> map = this.GetNameMap();
			if (map.ContainsKey(index))
			{
				return map[index];
			}
			return null;
		}
		private Dictionary<string, int> GetIndexMap()
		{
			if (this.indexByName == null)
			{
				// Indices must be at least as long as Names. A duplicate name throws here, and a
				// duplicate index throws in GetNameMap.
				this.indexByName = new Dictionary<string, int>(this.Names.Length);
				for (int i = 0; i < this.Names.Length; i++)
				{
					this.indexByName.Add(this.Names[i], this.Indices[i]);
				}
			}
			
			return this.indexByName;
		}
		private Dictionary<int, string> GetNameMap()
		{
			if (this.nameByIndex == null)
			{
				this.nameByIndex = new Dictionary<int, string>(this.Names.Length);
				for (int i = 0; i < this.Names.Length; i++)
				{
					this.nameByIndex.Add(this.Indices[i], this.Names[i]);
				}
			}
			
			return this.nameByIndex;
		}
	}
}
namespace TutorialSteps
{
	/// <summary>
	/// Each call first checks that an AudioController instance exists, so nothing happens when
	/// there is none.
	/// </summary>
	public sealed class AudioServiceAdapter : Game2.GJ
	{
		public void PlaySound(string name)
		{
			if (null != SingletonMonoBehaviour<AudioController>.DoesInstanceExist())
			{
				AudioController.Play(name);
			}
		}
		public void PlayMusicPlaylist()
		{
			if (null != SingletonMonoBehaviour<AudioController>.DoesInstanceExist())
			{
				AudioController.PlayMusicPlaylist();
			}
		}

		public void StopMusic()
		{
			if (null != SingletonMonoBehaviour<AudioController>.DoesInstanceExist())
			{
				AudioController.StopMusic();
			}
		}
		public bool IsMusicPlaying()
		{
			return null != SingletonMonoBehaviour<AudioController>.DoesInstanceExist() && null != AudioController.GetCurrentMusic();
		}

		public void SetCategoryVolume(string category, float volume)
		{
			if (null != SingletonMonoBehaviour<AudioController>.DoesInstanceExist())
			{
				AudioCategory a = AudioController.GetCategory(category);
				if (a != null)
				{
					// Clamps to 0..1, e.g. 1.5 becomes 1 and -0.2 becomes 0.
					a.Volume = Mathf.Clamp01(volume);
				}
			}
		}

		/// <summary>
		/// The explicit interface members only forward to the public methods above.
		/// </summary>
		void Game2.GJ.A(string id) { this.PlaySound(id); }
		void Game2.GJ.Play() { this.PlayMusicPlaylist(); }
		void Game2.GJ.StopAll() { this.StopMusic(); }
		bool Game2.GJ.IsPlaying() { return this.IsMusicPlaying(); }
		void Game2.GJ.SetVolume(string category, float volume) { this.SetCategoryVolume(category, volume); }
	}
}

namespace Game2
{
	
	/// <summary>
	/// Handlers keep the router rather than its context and read GetContext() when they run, so
	/// SetContext must be called before any handler executes.
	/// </summary>
	public abstract class CommandRouterBase
	{
		private App.Views.EntityRef context;
		public abstract App.Threading.RuleNode<object> CreateStream();
		public App.Views.EntityRef GetContext()
		{
			return this.context;
		}
		public void SetContext(App.Views.EntityRef value)
		{
			this.context = value;
		}

		public sealed class NoOpHandler : Behaviors.ObjectActionRule
		{
			public NoOpHandler() : base(Ignore) { }
			private static void Ignore(object target)
			{
			}
		}
		/// <summary>
		/// For each record that passes the filter and has at least one linked node in the matching
		/// category, it sends a dispatch request for one of those nodes chosen at random. The
		/// callback then adds the record to the context.
		/// </summary>
		public sealed class SpawnHandler : Behaviors.ObjectActionRule
		{
			public SpawnHandler(CommandRouterBase owner) : base(new SpawnContext { Owner = owner }.Execute) { }
			private sealed class SpawnContext
			{
				public CommandRouterBase Owner;

				public void Execute(object target)
				{
					Models.NLListDescriptor39 records = ((Configuration.TrackerBase)this.Owner.GetContext().GetName()).Context().Segments();

					// The kind test 2 < kind < 6 accepts only kind values 3, 4 and 5.
					var array = Algorithms.Enumerables.H<Nodes.TimedRecord>(records, (record) => 
						(Core.ShortcutKey.je == ((Core.ModelEntity)record.GetContainer()).Category) && (2 < (int)record.GetKind()) && (6 > (int)record.GetKind()));

					var items = Algorithms.Enumerables.I<Nodes.TimedRecord>(array);

					for (int i = 0; i < items.Length; i++)
					{
						// A new tile context for each record, so every deferred callback keeps its
						// own record.
						SpawnTileContext tile = new SpawnTileContext();
						tile.Parent = this;
						tile.Tile = items[i];

						var array2  = Algorithms.Enumerables.H<Sessions.RequirementNode>(tile.Tile.GetContainer().GetLinkedNodes(), ((Sessions.RequirementNode node) => Core.ShortcutKey.jE == ((Core.ModelEntity)node).Category));
						var items2 = Algorithms.Enumerables.I<Sessions.RequirementNode>(array2);
						if (items2.Length == 0)
						{
							continue;
						}

						Logging.Command command = ((App.Actions.Context<App.Views.EntityRef>)this.Owner.GetContext()).b();
					
						command.A(new Commands.SingleDispatchRequest
							{
								Item = items2[UnityEngine.Random.Range(0, items2.Length)] as Models.LinkBinding,
								State = this.Owner.GetContext(),
								Callback = tile.Spawn
							}
						);
					}

				}

				private sealed class SpawnTileContext
				{
					public SpawnContext Parent;
					public Nodes.TimedRecord Tile;

					public void Spawn(Nodes.ProducerEffect effect)
					{
						this.Parent.Owner.GetContext().AddNode(this.Tile, effect);
					}
				}
			}

		}

		/// <summary>
		/// Like SpawnHandler, but for the single element carried by the message. target must be a
		/// ComponentMessage whose component is an ElementStyled, or the cast or the Element read
		/// throws.
		/// </summary>
		public sealed class UnitSpawnHandler : Behaviors.ObjectActionRule
		{
			public UnitSpawnHandler(CommandRouterBase owner) : base(new UnitSpawnContext { Owner = owner }.Execute) { }
			private sealed class UnitSpawnContext
			{
				public CommandRouterBase Owner;

				public void Execute(object target)
				{
					UnitSpawnTileContext tile = new UnitSpawnTileContext();
					tile.Parent = this;
					Configuration.ElementStyled styled = ((TutorialSteps.ComponentMessage)target).component as Configuration.ElementStyled;
					tile.Tile = styled.Element;
				
					var array = Algorithms.Enumerables.H<Sessions.RequirementNode>(tile.Tile.GetContainer().GetLinkedNodes(), ((Sessions.RequirementNode node) => Core.ShortcutKey.jE == ((Core.ModelEntity)node).Category));
					var items = Algorithms.Enumerables.I<Sessions.RequirementNode>(array);
					// With no matching linked node, no request is sent.
					if (items.Length == 0)
					{
						return;
					}


					Logging.Command command = ((App.Actions.Context<App.Views.EntityRef>)this.Owner.GetContext()).b();
					command.A(new Commands.SingleDispatchRequest
						{
							Item = items[UnityEngine.Random.Range(0, items.Length)] as Models.LinkBinding,
							State = this.Owner.GetContext(),
							Callback = tile.Spawn
						}

					);

				}

				private sealed class UnitSpawnTileContext
				{
					public UnitSpawnContext Parent;
					public Nodes.TimedRecord Tile;

					public void Spawn(Nodes.ProducerEffect effect)
					{
						this.Parent.Owner.GetContext().AddNode(this.Tile, effect);
					}
				}
			}

		}
	}
}

namespace Game2
{
	/// <summary>
	/// Routes ComponentMessage payloads to a ButterflyMediator set through SetContext. The guards
	/// test the payload type, and the handlers cast to that type and call the mediator.
	/// </summary>
	public abstract class EventRouterBase
	{
		private App.Views.ButterflyMediator context;
		public abstract App.Threading.RuleNode<object> CreateStream();
		public App.Views.ButterflyMediator GetContext()
		{
			return this.context;
		}
		public void SetContext(App.Views.ButterflyMediator value)
		{
			this.context = value;
		}

		/// <summary>
		/// Each guard passes a non-null ComponentMessage on to its child only when the payload has
		/// the named type. The four guards differ only in that type.
		/// </summary>
		public sealed class StartGameFilter : Behaviors.ObjectGuard
		{
			public StartGameFilter(global::App.Threading.RuleNode<object> child) : base(Matches, child) { }
			private static bool Matches(object target)
			{
				return (null != target) && (true == (target is TutorialSteps.ComponentMessage)) && (((target as TutorialSteps.ComponentMessage).component) is App.Views.NamedMessage);
			}
		}
		public sealed class ResetFilter : Behaviors.ObjectGuard
		{
			public ResetFilter(global::App.Threading.RuleNode<object> child) : base(Matches, child) { }
			private static bool Matches(object target)
			{
				return (null != target) && (true == (target is TutorialSteps.ComponentMessage)) && (((target as TutorialSteps.ComponentMessage).component) is App.Views.SignalMessage);
			}
		}
		public sealed class MoveFilter : Behaviors.ObjectGuard
		{
			public MoveFilter(global::App.Threading.RuleNode<object> child) : base(Matches, child) { }
			private static bool Matches(object target)
			{
				return (null != target) && (true == (target is TutorialSteps.ComponentMessage)) && (((target as TutorialSteps.ComponentMessage).component) is App.Views.NamedProducerMessage);
			}
		}
		public sealed class SwapFilter : Behaviors.ObjectGuard
		{
			public SwapFilter(global::App.Threading.RuleNode<object> child) : base(Matches, child) { }
			private static bool Matches(object target)
			{
				return (null != target) && (true == (target is TutorialSteps.ComponentMessage)) && (((target as TutorialSteps.ComponentMessage).component) is App.Views.NamedProducerNotice);
			}
		}

		/// <summary>
		/// Expects a NamedMessage payload; with any other payload, message is null and the call
		/// throws.
		/// </summary>
		public sealed class ResetHandler : Behaviors.ObjectActionRule
		{
			public ResetHandler(EventRouterBase owner) : base(new ResetContext { Owner = owner }.Execute) { }
			private sealed class ResetContext
			{
				public EventRouterBase Owner;

				public void Execute(object target)
				{
					App.Views.NamedMessage message = (target as TutorialSteps.ComponentMessage).component as App.Views.NamedMessage;
					this.Owner.GetContext().Spawn(message.GetProducer(), message.GetName());
				}
			}
		}
		/// <summary>
		/// Expects a SignalMessage payload and despawns its producer.
		/// </summary>
		public sealed class UnitAddHandler : Behaviors.ObjectActionRule
		{
			public UnitAddHandler(EventRouterBase owner) : base(new UnitAddContext { Owner = owner }.Execute) { }
			private sealed class UnitAddContext
			{
				public EventRouterBase Owner;

				public void Execute(object target)
				{
					App.Views.SignalMessage message = (target as TutorialSteps.ComponentMessage).component as App.Views.SignalMessage;
					this.Owner.GetContext().Despawn(message.GetProducer());
				}
			}
		}

		/// <summary>
		/// Expects a NamedProducerMessage and passes its public producer and name fields to
		/// Replace.
		/// </summary>
		public sealed class MoveHandler : Behaviors.ObjectActionRule
		{
			public MoveHandler(EventRouterBase owner) : base(new MoveContext { Owner = owner }.Execute) { }
			private sealed class MoveContext
			{
				public EventRouterBase Owner;

				public void Execute(object target)
				{
					App.Views.NamedProducerMessage message = (target as TutorialSteps.ComponentMessage).component as App.Views.NamedProducerMessage;
					this.Owner.GetContext().Replace(message.producer, message.name);
				}
			}
		}
		/// <summary>
		/// Expects a NamedProducerNotice and passes its producer and name to Enqueue.
		/// </summary>
		public sealed class SwapHandler : Behaviors.ObjectActionRule
		{
			public SwapHandler(EventRouterBase owner) : base(new SwapContext { Owner = owner }.Execute) { }
			private sealed class SwapContext
			{
				public EventRouterBase Owner;

				public void Execute(object target)
				{
					App.Views.NamedProducerNotice message = (target as TutorialSteps.ComponentMessage).component as App.Views.NamedProducerNotice;
					this.Owner.GetContext().Enqueue(message.producer, message.name);
				}
			}
		}
		/// <summary>
		/// Ignores target and only calls GetName on the context, discarding the result.
		/// </summary>
		public sealed class EndTurnHandler : Behaviors.ObjectActionRule
		{
			public EndTurnHandler(EventRouterBase owner) : base(new EndTurnContext { Owner = owner }.Execute) { }
			private sealed class EndTurnContext
			{
				public EventRouterBase Owner;

				public void Execute(object target)
				{
					this.Owner.GetContext().GetName();
				}
			}
		}
	}
}
