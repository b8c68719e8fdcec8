using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Prime31;
using System;
using System.Reflection;

namespace FacebookIntegration
{
	/// <summary>
	/// Graph API client. Every request runs as a coroutine on the surrogate MonoBehaviour, so
	/// AttachSurrogate must be called before any request is made.
	/// </summary>
	public class FacebookRestClient : P31RestKit
	{
		/// <summary>
		/// Creates one shared instance on the first call. Later calls return that same object.
		/// </summary>
		public static FacebookRestClient GetInstance()
		{
			if( _instance == null )
			{
				_instance = new FacebookRestClient();
			}
			return _instance;
		}


		public string AccessToken;
		public string LoginSuccessUrl;
		public bool validationEnabled = true;

		static FacebookRestClient _instance;



		public FacebookRestClient()
		{
			// Relative paths passed to get, post and SendRequest resolve against this base URL.
			_baseUrl = "https://graph.facebook.com/";
			forceJsonResponse = true;
		}


		protected override IEnumerator send( string path, HTTPVerb httpVerb, Dictionary<string,object> parameters, System.Action<string,object> completionHandler )
		{
			// A null dictionary is replaced so the token can always be added. A caller's
			// dictionary is changed in place.
			if( parameters == null )
				parameters = new Dictionary<string,object>();

			// A caller-supplied access_token is kept. Otherwise the current AccessToken is added,
			// even when it is null.
			if( !parameters.ContainsKey( "access_token" ) )
				parameters.Add( "access_token", AccessToken );

			// if this is a PUT or a DELETE pass along the verb so that Facebook knows what we are really trying to accomplish
			if( httpVerb == HTTPVerb.PUT || httpVerb == HTTPVerb.DELETE )
				parameters.Add( "method", httpVerb.ToString() );

			// Add throws if the dictionary already holds a method key, for example when one
			// dictionary is reused for a second PUT.
			return base.send( path, httpVerb, parameters, completionHandler );
		}




		/// <summary>
		/// Returns the result of isFacebookAppInstalled when Prime31.FacebookAndroid exists in this
		/// assembly. Returns true when validation is disabled, the type is absent, or the
		/// reflective call throws.
		/// </summary>
		protected bool RunValidation()
		{
			if( !validationEnabled )
				return true;

			try
			{
				// get a reference to the FacebookAndroid class. we can't use it directly since it isnt in the Unity project
				var fbType = typeof( FacebookRestClient ).Assembly.GetType( "Prime31.FacebookAndroid" );
				if( fbType != null )
				{
					var checkMethod = fbType.GetMethod( "isFacebookAppInstalled", BindingFlags.Public | BindingFlags.Static );
					var result = checkMethod.Invoke( null, null );
					return (bool)result;
				}
			}
			catch( Exception )
			{
				// swallow it
			}

			return true;
		}




		/// <summary>
		/// sets a GameObject and MonoBehaviour to use for form posts, downloading files, etc.
		/// </summary>
		/// <param name="gameObject">Game object.</param>
		/// <param name="monoBehaviour">Mono behaviour.</param>
		public void AttachSurrogate( GameObject gameObject, MonoBehaviour monoBehaviour )
		{
			// Keeps the surrogate across scene loads so running request coroutines are not
			// stopped.
			GameObject.DontDestroyOnLoad( gameObject );
			this.surrogateGameObject = gameObject;
			surrogateMonobehaviour = monoBehaviour;
		}


		/// <summary>
		/// simple api request to a valid Facebook endpoint. This method uses the default GET http verb
		/// </summary>
		/// <param name="path">Path.</param>
		/// <param name="completionHandler">Completion handler.</param>
		public void Request( string path, System.Action<string,object> completionHandler )
		{
			Request( path, HTTPVerb.GET, completionHandler );
		}


		/// <summary>
		/// simple api request to a valid Facebook endpoint. This method allows you to specify the HTTPVerb to use
		/// </summary>
		/// <param name="path">Path.</param>
		/// <param name="httpVerb">Http verb.</param>
		/// <param name="completionHandler">Completion handler.</param>
		public void Request( string path, HTTPVerb httpVerb, System.Action<string,object> completionHandler )
		{
			SendRequest( path, httpVerb, null, completionHandler );
		}


		/// <summary>
		/// simple api request to a valid Facebook endpoint. This method allows you to specify the HTTPVerb to use as well as post params
		/// </summary>
		/// <param name="path">Path.</param>
		/// <param name="httpVerb">Http verb.</param>
		/// <param name="parameters">Parameters.</param>
		/// <param name="completionHandler">Completion handler.</param>
		public void SendRequest( string path, HTTPVerb httpVerb, Dictionary<string,object> parameters, System.Action<string,object> completionHandler )
		{
			// babysitRequest is told whether this is a POST. If it returns false the coroutine
			// starts at once; otherwise starting it is left to babysitRequest.
			var fn = new System.Action(() =>
											{
												surrogateMonobehaviour.StartCoroutine( send( path, httpVerb, parameters, completionHandler ) );
											} );


			// if the Facebook app isnt installed we need to just use the regular method
			if( !FacebookAndroid.babysitRequest( httpVerb == HTTPVerb.POST, fn ) )
				fn();
		}


		/// <summary>
		/// uses the Facebook batch api to make multiple calls at once. Use the FacebookBatchRequest convenience class to contruct the requests
		/// </summary>
		/// <param name="requests">Requests.</param>
		/// <param name="completionHandler">Completion handler.</param>
		public void SendBatch( IEnumerable<FacebookBatchRequest> requests, System.Action<string,object> completionHandler )
		{
			// Request order is kept. The list is sent as one JSON-encoded "batch" string, posted
			// to the base URL with an empty path. An empty sequence still posts "[]".
			var batchDict = new Dictionary<string,object>();
			var requestList = new List<Dictionary<string,object>>();

			foreach( var request in requests )
				requestList.Add( request.BuildParameters() );
			batchDict.Add( "batch", Json.encode( requestList ) );

			// kick off the coroutine from the MonobehaviourProxy
			surrogateMonobehaviour.StartCoroutine( send( string.Empty, HTTPVerb.POST, batchDict, completionHandler ) );
		}


		/// <summary>
		///  grabs the users profile picture. This image is a generic default if the  user is not logged in!
		/// </summary>
		/// <param name="userID">User ID.</param>
		/// <param name="completionHandler">Completion handler.</param>
		public void DownloadTexture( string userID, System.Action<Texture2D> completionHandler )
		{
			// Absolute URL loaded directly, so no access token is attached and userID goes in
			// unescaped.
			var path = "https://graph.facebook.com/" + userID + "/picture?type=large";
			surrogateMonobehaviour.StartCoroutine( LoadTextureCoroutine( path, completionHandler ) );
		}


		/// <summary>
		///  grabs the users profile picture of the dimensions specified
		/// </summary>
		/// <param name="userID">User I.</param>
		/// <param name="width">Width.</param>
		/// <param name="height">Height.</param>
		/// <param name="completionHandler">Completion handler.</param>
		public void DownloadTextureSized( string userID, int width, int height, System.Action<Texture2D> completionHandler )
		{
			var path = string.Format( "https://graph.facebook.com/{0}/picture?width={1}&height={2}", userID, width, height );
			surrogateMonobehaviour.StartCoroutine( LoadTextureCoroutine( path, completionHandler ) );
		}


		/// <summary>
		/// downloads a Texture from the specified URL
		/// </summary>
		/// <returns>The texture.</returns>
		/// <param name="path">Path.</param>
		/// <param name="completionHandler">Completion handler.</param>
		public IEnumerator LoadTextureCoroutine( string path, System.Action<Texture2D> completionHandler )
		{
			WWW www = new WWW( path );
			yield return www;

			// On error the handler receives null, so callers must handle a null texture.
			if( !string.IsNullOrEmpty( www.error ) )
			{
				Debug.Log( "error downloading image from Facebook: " + www.error );
				if( completionHandler != null )
					completionHandler( null );
			}
			else if( completionHandler != null )
			{
				completionHandler( www.texture );
			}
		}


		/// <summary>
		/// Field keys and endpoint come from Text2.Messages2. The three- and five-field variants
		/// add keys and post to the same endpoint.
		/// </summary>
		public void PostSingleField( string first, System.Action<string,object> completionHandler )
		{
			var dict = new Dictionary<string,object>() { { Text2.Messages2.hu(), first } };
			SendRequest( Text2.Messages2.qJ(), HTTPVerb.POST, dict, completionHandler );
		}


		public void PostThreeFields( string first, string second, string third, System.Action<string,object> completionHandler )
		{
			var dict = new Dictionary<string,object>()
			{
				{ Text2.Messages2.hu(), first },
				{ Text2.Messages2.qj(), second },
				{ Text2.Messages2.Gx(), third }
			};
			SendRequest( Text2.Messages2.qJ(), HTTPVerb.POST, dict, completionHandler );
		}


		public void PostFiveFields( string first, string second, string third, string fourth, string fifth, System.Action<string,object> completionHandler )
		{
			var dict = new Dictionary<string,object>()
			{
				{ Text2.Messages2.hu(), first },
				{ Text2.Messages2.qj(), second },
				{ Text2.Messages2.Gx(), third },
				{ Text2.Messages2.qK(), fourth },
				{ Text2.Messages2.qk(), fifth }
			};
			SendRequest( Text2.Messages2.qJ(), HTTPVerb.POST, dict, completionHandler );
		}


		public void UploadPhoto( byte[] image, string text, System.Action<string,object> completionHandler )
		{
			var dict = new Dictionary<string,object>() { { Text2.Messages2.qK(), image }, { Text2.Messages2.hu(), text } };
			SendRequest( Text2.Messages2.qL(), HTTPVerb.POST, dict, completionHandler );
		}


		/// <summary>
		/// Same fields as UploadPhoto, posted to the given path instead.
		/// </summary>
		public void UploadPhotoToEndpoint( byte[] image, string text, string path, System.Action<string,object> completionHandler )
		{
			var dict = new Dictionary<string,object>() { { Text2.Messages2.qK(), image }, { Text2.Messages2.hu(), text } };
			SendRequest( path, HTTPVerb.POST, dict, completionHandler );
		}


		/// <summary>
		/// gets the logged in user's details
		/// </summary>
		/// <param name="completionHandler">Completion handler.</param>
		public void GetMe( System.Action<string,FacebookMeResult> completionHandler )
		{
			// Only the id field is requested. With a null handler the request is still sent and
			// its result dropped.
			Request( "me/?fields=id", ( error, obj ) =>
			{
				if( completionHandler == null )
					return;

				if( error != null )
					completionHandler( error, null );
				else
					completionHandler( null, Json.decodeObject<FacebookMeResult>( obj ) );
			});
		}


		/// <summary>
		/// fetches the current user's friends
		/// </summary>
		/// <param name="completionHandler">Completion handler.</param>
		public void GetFriends( System.Action<string,FacebookFriendsResult> completionHandler )
		{
			// Only the first page is decoded. paging.next is not followed here.
			Request( "me/friends", ( error, obj ) =>
			{
				if( completionHandler == null )
					return;

				if( error != null )
					completionHandler( error, null );
				else
					completionHandler( null, Json.decodeObject<FacebookFriendsResult>( obj ) );
			});
		}


		/// <summary>
		/// updates and/or extends an access token for the current user. This should only be used if you know the Facebook app is installed!
		/// </summary>
		/// <param name="appId">App identifier.</param>
		/// <param name="appSecret">App secret.</param>
		/// <param name="completionHandler">Completion handler.</param>
		public void ExtendAccessToken( string appId, string appSecret, System.Action<DateTime?> completionHandler )
		{
			// Reads and later writes the shared instance's token, not this object's field.
			if( FacebookRestClient.GetInstance().AccessToken == null )
			{
				Debug.LogError( "You must call FacebookBinding.setAccessToken before calling updateAndOrExtendAccessToken" );
				return;
			}

			var parameters = new Dictionary<string,object>()
			{
				{ "client_id", appId },
				{ "client_secret", appSecret },
				{ "grant_type", "fb_exchange_token" },
				{ "fb_exchange_token", FacebookRestClient.GetInstance().AccessToken }
			};
			get( "oauth/access_token", parameters, ( error, obj ) =>
			{
				if( ( obj is string ) )
				{
					// attempt to parse the expiration time out
					var str = obj as string;
					// Success is recognised by a fixed prefix. The body is then read as a query
					// string holding access_token and expires.
					if( str.StartsWith( Text2.Messages2.zo() ) )
					{
						var dict = Prime31.StringExtensions.parseQueryString( str );
						// The shared token is replaced before the handler runs, so requests
						// started from the handler use the new one.
						FacebookRestClient.GetInstance().AccessToken = dict["access_token"];
		
						// expires counts seconds from now, in local time. For example, "5183944"
						// gives a time about 60 days ahead. A missing key throws here, and then
						// the handler is not called.
						var secondsUntilExpiration = double.Parse( dict["expires"] );
						completionHandler( DateTime.Now.AddSeconds( secondsUntilExpiration ) );
						return;		
					}
					else
					{
						Debug.LogError( Text2.Messages2.zp() + str );
						completionHandler( null );
					}
				}
				else
				{
					// A non-string response, such as a decoded JSON error, ends here with null.
					Debug.LogError( Text2.Messages2.zp() + error );
					completionHandler( null );
				}
			});
		}


		/// <summary>
		/// reports whether the current user can be fetched
		/// </summary>
		/// <param name="completionHandler">Completion handler.</param>
		public void CheckApplicationEnabled( System.Action<bool> completionHandler )
		{
			get( "me/?fields=id", ( error, obj ) =>
			{
				// Only a dictionary-shaped response with no error counts as enabled.
				if( error == null && obj != null && ( obj is IDictionary ) )
					completionHandler( true );
				else
					completionHandler( false );
			});
		}


		/// <summary>
		/// gets the current users granted permissions
		/// </summary>
		/// <param name="completionHandler">Completion handler.</param>
		public void GetGrantedPermissions( System.Action<string,List<string>> completionHandler )
		{
			get( "me/permissions", ( error, obj ) =>
			{
				if( error == null && obj != null && ( obj is IDictionary ) )
				{
					var permissionsDict = obj as IDictionary;
					var data = permissionsDict["data"] as IList;
					// Only the first entry of data is read. Keys whose value prints as "1" are
					// kept: {"email":1,"x":0} gives [email]. An empty data list throws here.
					var innerDict = data[0] as IDictionary;

					var permissions = new List<string>();
					foreach( DictionaryEntry kv in innerDict )
					{
						if( kv.Value.ToString() == "1" )
							permissions.Add( kv.Key.ToString() );
					}

					completionHandler( null, permissions );
				}
				else
				{
					completionHandler( error, null );
				}
			});
		}


		/// <summary>
		/// The grant type comes from Text2.Messages2. On success the text after the prefix is
		/// stored in LoginSuccessUrl and also passed to the handler.
		/// </summary>
		public void ExchangeCodeForToken( string appId, string appSecret, System.Action<string> completionHandler )
		{
			var parameters = new Dictionary<string,object>()
			{
				{ "client_id", appId },
				{ "client_secret", appSecret },
				{ "grant_type", Text2.Messages2.qQ() }
			};

			get( "oauth/access_token", parameters, ( error, obj ) =>
			{
				if( obj is string )
				{
					var str = obj as string;
					if( str.StartsWith( Text2.Messages2.zo() ) )
					{
						// Replace removes every occurrence of the prefix, not only the leading
						// one.
						LoginSuccessUrl = str.Replace( Text2.Messages2.zo(), string.Empty );
						completionHandler( LoginSuccessUrl );
					}
					else
					{
						completionHandler( null );
					}
				}
				else
				{
					completionHandler( null );
				}
			});
		}


		/// <summary>
		/// Posts the id to the "delete" path. The result is true only when the body equals "true",
		/// ignoring case.
		/// </summary>
		public void PostIntFlag( int appRequestId, System.Action<bool> completionHandler )
		{
			var dict = new Dictionary<string,object>() { { "ids", appRequestId.ToString() } };
			post( "delete", dict, ( error, obj ) =>
			{
				if( error == null && obj is string )
					completionHandler( ( obj as string ).ToLower() == "true" );
				else
					completionHandler( false );
			});
		}


		public void RequestWithSuffix( string path, System.Action<string,object> completionHandler )
		{
			// A fixed suffix from Text2.Messages2 is appended before the GET.
			var fullPath = path + Text2.Messages2.qr();
			Request( fullPath, completionHandler );
		}

	}
}
