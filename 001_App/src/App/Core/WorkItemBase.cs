namespace App.Core {
	using System;
	using Logging;

	/// <summary>
	/// Some job that exists to be processed on a pipeline. Notifies observers/subscribers
	/// when the job finishes. State changes are guarded by a lock on syncRoot.
	/// </summary>
	public abstract class WorkItemBase {
		protected readonly object syncRoot = new object();
		protected volatile WaitResult state;
		protected volatile SyncMode   status;

		/// <summary>
		/// notifies observers when the job finishes through "Finish()".
		/// </summary>
		private Action<WorkItemBase> observers;

		/// <summary>
		/// For storing a reference to the processor that is working this UOW.
		/// </summary>
		private volatile IDeliverable target;

		/// <summary>
		/// For associating arbitrary information with this UOW.
		/// </summary>
		private IRecordSource owner;

		/// <summary>
		/// The target is cleared before observers run, so they see no bound target. Observers are
		/// invoked outside syncRoot.
		/// </summary>
		internal void Finish() {
			SetTarget(null);
			status = SyncMode.Manual;
		
			if (null != observers) {
				observers(this);
			}
		}

		/// <summary>
		/// Binds the given target to this unit of work if none is bound yet.
		/// Once bound, the Uow can no longer be bound to another target.
		/// </summary>
		/// <param name="newTarget"></param>
		/// <returns>True if a target is bound.</returns>
		internal bool Bind(IDeliverable newTarget)
		{
		    if ( newTarget == null )
				throw new ArgumentNullException( Text2.Messages2.dp() );

			// The first bound target wins, and a later call returns true without replacing it.
			// AcceptsTarget affects only the status; a rejected target still stays bound.
			if ( Target() == null ) {
				SetTarget(newTarget);
				if ( AcceptsTarget(newTarget) )
					status = SyncMode.Automatic;
			}

			return null != Target();
		}

		/// <summary>
		/// The record source this unit of work was started with.
		/// </summary>
		public IRecordSource Owner() {
			return owner;
		}

		/// <summary>
		/// Cancels the unit of work and drops all subscribers.
		/// </summary>
		internal bool Cancel() {
			lock ( syncRoot ) {
				// When the state is already dA or still the default value, it returns true and
				// subscribers are kept.
				if ( WaitResult.dA == state || default(WaitResult) == state ) {
					return true;
				}
				
				state = WaitResult.dA;
				observers = null;
	
				return IsReady();				
			}
		}
		
		protected abstract bool IsReady();
		protected abstract bool StartWorker();
		protected abstract bool AcceptsTarget( IDeliverable candidate );

		internal bool Start( IRecordSource source ) {
			if ( source == null )
                throw new ArgumentNullException( Text2.Messages2.dP() );
			
			bool q;
			
			// The owner is set before StartWorker because a worker may read Owner(). The state is
			// DZ on success and DY on failure.
			lock ( syncRoot ) {
				state = WaitResult.Dy;

				SetOwner(source);				
				
				var result = StartWorker();

				if ( result ) {
					state = WaitResult.DZ;
				} else {
					state = WaitResult.DY;
				}
				
			    q = result;
			}
			
			return q;
		}

		internal void Pause() {
			lock ( syncRoot ) {
				// Pause and Resume only switch between Dz and DZ; any other state is left
				// unchanged.
				if ( WaitResult.Dz == state ) {
					state = WaitResult.DZ;
				}
			}
		}

		internal void Resume() {
			lock ( syncRoot ) {
				if ( WaitResult.DZ == state ) {
					state = WaitResult.Dz;
				}
			}
		}

		/// <summary>
		/// Adds a callback that is notified when the unit of work finishes.
		/// </summary>
		/// <param name="observer"></param>
		public void Subscribe(Action<WorkItemBase> observer)
		{
		    lock ( syncRoot ) 
			{
                // Adding the same observer twice makes it run twice; each Unsubscribe removes one
                // instance.
                observers += observer;
			}
		}

		public void Unsubscribe(Action<WorkItemBase> observer)
		{
		    lock ( syncRoot ) 
			{
				observers -= observer;
			}
		}

		/// <summary>
		/// Current state of the job.
		/// </summary>
		public WaitResult State() {
			WaitResult current;
			
			lock ( syncRoot ) {
				current = state;
			}
			
			return current;
		}
		
		/// <summary>
		/// The current processor handling this UOW, or null if none is bound.
		/// </summary>
		public IDeliverable Target() {
			return target;
		}

		protected WorkItemBase() {
		}

		private void SetTarget( IDeliverable value ) {
			target = value;
		}

		private void SetOwner( IRecordSource value ) {
			owner = value;
		}
	}
}
