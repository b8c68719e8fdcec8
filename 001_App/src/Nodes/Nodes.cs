using System;
using System.Collections.Generic;
using System.Threading;
using App.Actions;
using App.Scenes;
using App.Threading;
using Commands;
using Logging;
using Sessions;
using Views;

namespace Nodes
{
	public sealed class ThreadSafeObserver : ObserverBase, IScalarSink
	{
		/// <summary>
		/// Observer name derived from the mediator, e.g. "Hud" becomes "Hud_agent".
		/// </summary>
		private const string NameFormat = "{0}_agent";
		private const int InitialCapacity = 64;
		private const int MaxPending = 8192;
		private readonly ISession _mediator;
		private readonly CallbackScheduler _scheduler;
		private readonly Int32 _ownerThreadId;
		public bool IsOwnerThread()
		{
			return Thread.CurrentThread.ManagedThreadId == this._ownerThreadId;
		}
		private readonly object _lock = new object();
		private readonly List<IMessage> _pending = new List<IMessage>(64);
		public ThreadSafeObserver(ISession mediator, CallbackScheduler reference)
			: base(String.Format(NameFormat, ((IEntity)mediator).GetName()))
		{
			if (reference == null)
				throw new ArgumentNullException("reference");
			if (mediator == null)
				throw new ArgumentNullException("i");

			this._mediator = mediator;
			this._scheduler = reference;

			this._ownerThreadId = System.Threading.Thread.CurrentThread.ManagedThreadId;
		}
		public override void Attach()
		{
			this._scheduler.Schedule(this.Write);
		}

		public override void Detach()
		{
			this._scheduler.Unschedule(this.Write);
		}

		/// <summary>
		/// May be called from any thread. Messages wait until the scheduler next calls Write, and
		/// the pending list is capped at 8192 per tick.
		/// </summary>
		public override void Enqueue(IMessage notification)
		{
			lock (this._lock) {
				if (MaxPending <= this._pending.Count) {
					throw new InvalidOperationException("too many notification sent in a frame. AgentTrace cannot contains more than 64");
				}
				this._pending.Add(notification);
			}
		}

		public void Write(float delta)
		{
			IMessage[] notificationStack = null;
			// The pending list is copied and cleared under the lock, and dispatch happens outside
			// it. Handlers can therefore enqueue without blocking, and anything they add waits for
			// the next tick.
			lock (this._lock) {
				if (0 < this._pending.Count) {
					notificationStack = new IMessage[this._pending.Count];
					this._pending.CopyTo(notificationStack);
					this._pending.Clear();
				}
			}
			if (notificationStack != null) {
				foreach (var notification in notificationStack) {
					((INotificationRouter)this._mediator).A(notification);
				}
				// Called once per batch, and only when at least one message was dispatched.
				this._mediator.GetTransform();
			}
		}
	}
	public abstract class ViewMediator<T0> : Context<T0>, ISession, IEntity, INotificationRouter
	{
		private ContactPresenter _contactPresenter;
		private Int64 _zProgressStepIndex;
		Action<ISession> _bindHandler;

		/// <summary>
		/// [public] 등록 시 할당된 인덱스 값을 리턴합니다.
		/// </summary>
		/// <returns>Int64</returns>
		Int64 ISession.Activate()
		{
			return _zProgressStepIndex;
		}

		/// <summary>
		/// [public] 등록 시 할당된 인덱스 값을 설정합니다.
		/// </summary>
		/// <param name="value"></param>
		public void SetId(Int64 value)
		{
			this._zProgressStepIndex = value;
		}

		/// <summary>
		/// 1.mediator가 가지고 있던 Contract Instance를 리턴하거나, Contract을 가지고 있지 않을 경우, MVC에 Contract의 타입에 맞는 Contract을 리턴합니다. Contract이 MVC에 없을 경우, null을 리턴 합니다.
		/// <para>1.Returns the contract instance that the mediator has.
		/// <br/>2.Near the contract instance, returns the contract instance registered with MVC.
		/// <br/>3.Otherwise, returns null.
		/// </para>
		/// </summary>
		/// <returns>Contract</returns>
		public ContactPresenter GetName()
		{
			// Once a presenter is found it is cached. While none is registered this returns null
			// and looks again on the next call.
			if (this._contactPresenter == null) {
				if (!base.a().B<ContactPresenter>())
					return null;

				this._contactPresenter = base.a().A<ContactPresenter>();
			}
			return this._contactPresenter;
		}

		/// <summary>
		/// 1.mediator에 Action을 바인딩시키거나 제거합니다.
		/// <br/>
		/// <para>1.Bind or unbind the Action to mediator.</para>
		/// </summary>
		public virtual event Action<ISession> Ended
		{
			add { this._bindHandler += value; }
			remove { this._bindHandler -= value; }
		}

		/// <summary>
		/// [public][동시성 재진입 허용] mediator에 작업이 완료되었다는 event를 발생시킬 수 있습니다.
		/// <br/>
		/// <para>[public][Concurrency enabled] raise an event to indicate if the works in mediator completed.</para>
		/// </summary>
		public virtual void GetSettings()
		{
			this.NotifyListeners();
		}

		/// <summary>
		/// Drops every Ended handler at once, including the loader's HandleViewLoaded.
		/// </summary>
		public virtual void GetContext()
		{
			this._bindHandler = null;
		}

		public virtual void NotifyListeners()
		{
			if (null != this._bindHandler)
				this._bindHandler(this);
		}

		public virtual void Attach(IPlayfieldListener m)
		{
			this.NotifyListeners();
		}

		public virtual void GetTransform() { }

	}
	public sealed class ObserverRegistry : ObserverRegistryBase
	{
		private CallbackScheduler Scheduler { get; set; }

		private readonly Dictionary<String, ThreadSafeObserver> _observers = new Dictionary<String, ThreadSafeObserver>();
		public ObserverRegistry(CallbackScheduler clock)
		{
			this.Scheduler = clock;
		}

		/// <summary>
		/// One proxy per entity name is created on first registration and reused on later calls.
		/// </summary>
		public override void Register(IEntity traceable, params string[] notifications)
		{
			ThreadSafeObserver proxy;
			if (!this._observers.TryGetValue(traceable.GetName(), out proxy)) {
				proxy = new ThreadSafeObserver(traceable as ISession, this.Scheduler);
				base.Subscribe(proxy, traceable.GetTag());
				this._observers.Add(traceable.GetName(), proxy);
			}
			base.Register(proxy, notifications);
		}

		public override void Unregister(String notificationName, IEntity traceable)
		{
			ThreadSafeObserver proxy;
			if (this._observers.TryGetValue(traceable.GetName(), out proxy)) {
				base.Unregister(notificationName, proxy);
			}
		}

		public override IEntity Subscribe(IEntity traceable, string pseudoName)
		{
			// Only sessions are accepted, because each proxy forwards messages to an ISession.
			if (!(traceable is ISession))
				throw new ArgumentException("traceable must be IMediator when using ProgressTracer.");
			return base.Subscribe(traceable, pseudoName);
		}

		public override IEntity RemoveObserver(String name)
		{
			ThreadSafeObserver proxy;
			if (this._observers.TryGetValue(name, out proxy)) {
				// The notification names are copied first, so the collection is not enumerated
				// while Unregister runs.
				var notificationNames = new String[this.BbV.Keys.Count];
				this.BbV.Keys.CopyTo(notificationNames, 0);
				foreach (var notificationName in notificationNames)
					base.Unregister(notificationName, proxy);

				base.RemoveObserver(proxy.GetName());
				this._observers.Remove(name);
			}
			return base.RemoveObserver(name);
		}
	}
}
