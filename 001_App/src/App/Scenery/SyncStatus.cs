namespace App.Scenery
{
	using System;
	using Archive;
	using global::Core;
	using Sessions;

	/// <summary>
	/// State of one save sync run, carried through the sync rules as the request target. The
	/// account service may be null, which leaves cloud sync off.
	/// </summary>
	public sealed class SyncStatus : Entity
	{
		readonly IAccountService service;

		public bool IsLoading;
		public bool? Succeeded;
		public bool? IsCancelled;
		public int Limit;
		public int Attempts;
		public SettingRecord Current;
		public SettingRecord Pending;

		/// <summary>
		/// Set when the run is over; LastError then holds its failure, if any.
		/// </summary>
		public bool IsPaused;
		public Exception LastError;

		public SyncStatus(IAccountService service)
		{
			this.service = service;
		}

		/// <summary>
		/// Cloud sync can run only with a connected service.
		/// </summary>
		public bool IsAllowed
		{
			get { return null != service && service.IsConnected(); }
		}

		/// <summary>
		/// True while the service's user is the one whose key was last committed.
		/// </summary>
		public bool IsSameUser
		{
			get { return null != service && service.GetKey() == service.GetToken(); }
		}

		/// <summary>
		/// Switches the service on or off and reports a StartEvent on success, a StopEvent on
		/// failure or without a service.
		/// </summary>
		public void Refresh(bool active, Action<Context> callback)
		{
			if (null == service)
			{
				callback(new StopEvent());
				return;
			}
			service.SetActive(active, succeeded => callback(succeeded ? (Context)new StartEvent() : new StopEvent()));
		}

		/// <summary>
		/// Starts the run over.
		/// </summary>
		public void Start()
		{
			IsLoading = false;
			IsPaused = false;
			LastError = null;
			Attempts = 0;
			Current = null;
			Pending = null;
		}

		public void ClearKey()
		{
			if (null != service)
				service.SetToken(null);
		}

		/// <summary>
		/// Remembers the service's current user as the one the saves belong to.
		/// </summary>
		public void Commit()
		{
			if (null != service)
				service.SetToken(service.GetKey());
		}
	}
}
