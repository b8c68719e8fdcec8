/*
 * Releases a monitor lock, swallowing the SynchronizationLockException thrown when the calling
 * thread does not own it.
 */
namespace App.Core {
	using System;
	using System.Threading;

	public static class MonitorHelper
    {
        public static void Exit( Object lockObject )
        {
            try
            {
                Monitor.Exit( lockObject );
            }
            catch ( SynchronizationLockException )
            {
            }
        }
	}
}
