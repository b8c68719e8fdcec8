using UnityEngine;
using System;
using System.Runtime.InteropServices;

namespace FacebookIntegration
{
	public class UnlockHandler
	{
#if (UNITY_ANDROID)
		[DllImport ("unlock")] static extern IntPtr getunityactivity();
		
		[DllImport ("unlock")] static extern IntPtr pxsmsunlock_handler(IntPtr unityactivity);
		[DllImport ("unlock")] static extern int  	pxsmsunlock_handler_checkunlock(IntPtr handler);
		[DllImport ("unlock")] static extern int 		pxsmsunlock_handler_initiate_unlock(IntPtr handler, String pubkey);
		[DllImport ("unlock")] static extern int  	pxsmsunlock_handler_initiate_inapp(IntPtr handler, String pubkey);
		[DllImport ("unlock")] static extern int		pxsmsunlock_handler_check_inbox(IntPtr handler);
		[DllImport ("unlock")] static extern int 		pxsmsunlock_handler_check_code(IntPtr handler, String code);
		[DllImport ("unlock")] static extern void		pxsmsunlock_handler_reset(IntPtr handler);
		[DllImport ("unlock")] static extern void		pxsmsunlock_handler_unregister(IntPtr handler);
		[DllImport ("unlock")] static extern int	  	pxsmsunlock_handler_clear_inapp(IntPtr handler, String inappid);	
		[DllImport ("unlock")] static extern int		pxsmsunlock_handler_check_inapp(IntPtr handler, String inappid);
		[DllImport ("unlock")] static extern int		pxsmsunlock_handler_get_and_clear_inapp(IntPtr handler);
		[DllImport ("unlock")] static extern int		pxsmsunlock_handler_check_unlock_sent(IntPtr handler);
		[DllImport ("unlock")] static extern int		pxsmsunlock_handler_check_inapp_sent(IntPtr handler, String inappid);
		[DllImport ("unlock")] static extern int		pxsmsunlock_handler_check_unlock_received(IntPtr handler);
		[DllImport ("unlock")] static extern int		pxsmsunlock_handler_check_inapp_received(IntPtr handler, String inappid);
		
		[DllImport ("unlock")] static extern String pxsmsunlock_handler_get_sfr_url(IntPtr handler, String app_extension_id, String key);
		[DllImport ("unlock")] static extern void pxsmsunlock_handler_loadwebview(IntPtr handler, String url);
		[DllImport ("unlock")] static extern String pxsmsunlock_handler_dump(IntPtr handler);
		[DllImport ("unlock")] static extern String pxsmsunlock_handler_display_prix(IntPtr handler, String inappid);
		[DllImport ("unlock")] static extern int pxsmsunlock_handler_get_extension(IntPtr handler, String app_extension_id);

		private IntPtr handler = IntPtr.Zero;
		private IntPtr javaobject;
	                                             				    
		public IntPtr GetHandle()
		{
			return handler;
		}
				
		public UnlockHandler(UnlockParams owner)
		{
			javaobject = pxsmsunlock_handler(owner.GetGlobalRef());
			handler = AndroidJNI.NewGlobalRef(javaobject);
		}
		
		public int QueryUnlockState()
		{
			return pxsmsunlock_handler_checkunlock(GetHandle());
		}
		
		public int StartUnlock(string pubkey)
		{
			return pxsmsunlock_handler_initiate_unlock(GetHandle(), pubkey);
		}
		
		public int StartInApp(string pubkey)
		{
			return pxsmsunlock_handler_initiate_inapp(GetHandle(), pubkey);
		}
			
		public int ReadInbox()
		{
			return pxsmsunlock_handler_check_inbox(GetHandle());
		}
		
		public int VerifyCode(string code)
		{
			return pxsmsunlock_handler_check_code(GetHandle(), code);
		}
		
		public void Reset()
		{
			pxsmsunlock_handler_reset(GetHandle());
		}
		
		public void Unregister()
		{
			pxsmsunlock_handler_unregister(GetHandle());
		}
		
		public int ResetInApp(string inappid)
		{
			return pxsmsunlock_handler_clear_inapp(GetHandle(), inappid);
		}
		
		public int QueryInApp(string inappid)
		{
			return pxsmsunlock_handler_check_inapp(GetHandle(), inappid);
		}
		
		public int TakeInAppResult()
		{
			return pxsmsunlock_handler_get_and_clear_inapp(GetHandle());
		}
		
		public int IsUnlockSent()
		{
			return pxsmsunlock_handler_check_unlock_sent(GetHandle());	
		}
		
		public int IsInAppSent(string inappid)
		{
			return pxsmsunlock_handler_check_inapp_sent(GetHandle(), inappid);
		}
		
		public int IsUnlockReceived()
		{
			return pxsmsunlock_handler_check_unlock_received(GetHandle());
		}
		
		public int IsInAppReceived(string inappid)
		{
			return pxsmsunlock_handler_check_inapp_received(GetHandle(), inappid);
		}

		public String BuildSfrUrl(String app_extension_id, String key)
		{
			return pxsmsunlock_handler_get_sfr_url (GetHandle(), app_extension_id, key);
		}
		
		public void ShowWebView(String url)
		{
			pxsmsunlock_handler_loadwebview(GetHandle(), url);
		}

		public String DumpState()
		{
			return pxsmsunlock_handler_dump (GetHandle());
		}

		public String FormatPrice(String inappid)
		{
			return pxsmsunlock_handler_display_prix (GetHandle(), inappid);
		}

		public int LookupExtension(string app_extension_id)
		{
			return pxsmsunlock_handler_get_extension (GetHandle(), app_extension_id);
		}
#endif
	
	}
}
