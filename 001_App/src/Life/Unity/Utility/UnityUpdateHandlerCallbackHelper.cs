using System;

using Sessions;

namespace Life.Unity.Utility
{
	/// <summary>
	/// Helper class for registering functions to unity update handlers.
	/// </summary>
	public class UnityUpdateHandlerCallbackHelper : IDisposable
	{
		/// <summary>
		/// UpdateHandler to register/unregister callback.
		/// </summary>
		private CallbackScheduler updateHandler;
		
		/// <summary>
		/// Callback to update handler.
		/// </summary>
		private CallbackScheduler.TickHandler callback = null;
		
		/// <summary>
		/// Variable to ignore multiple registration/unregistration calls.
		/// </summary>
		private bool isRegistered = false;
		
		public UnityUpdateHandlerCallbackHelper(CallbackScheduler updateHandler, CallbackScheduler.TickHandler callback)
		{
			this.updateHandler = updateHandler;
			this.callback = callback;
		}
		
		/// <summary>
		/// Registers the callback to the update handler.
		/// </summary>
		public void Register()
		{
			// Register and Unregister can be called repeatedly. The flag keeps the callback
			// scheduled at most once.
			if(isRegistered)
			{
				return;
			}
			updateHandler.Schedule(callback);
			isRegistered = true;
		}
		
		/// <summary>
		/// Unregisters the callback to the update handler.
		/// </summary>
		public void Unregister()
		{
			if(!isRegistered)
			{
				return;
			}
			updateHandler.Unschedule(callback);
			isRegistered = false;
		}
		
		/// <summary>
		/// Swaps the update handler.
		/// </summary>
		/// <param name='updateHandler'>
		/// Update handler.
		/// </param>
		public void SwapUpdateHandler(CallbackScheduler updateHandler)
		{
			// Keeps the registration state across the swap. The callback leaves the old handler
			// first and joins the new one only if it was registered before.
			bool state = isRegistered;
			Unregister();
			this.updateHandler = updateHandler;
			if(state)
			{
				Register();
			}
		}

		public void Dispose()
		{
			// Unregisters before dropping the references, so the old handler no longer calls the
			// callback.
			Unregister();
			updateHandler = null;
			callback = null;
		}
	}
}
