/*
 * Sends requests to one endpoint, signing each serialized body with an HMACSHA1 built from the
 * secret. The public methods build a TrackedRequest and pass it to one of two Send overloads.
 * Requests without a payload go out through the transport's Get. Requests with a payload go out
 * through Post, and in that case the payload, not the request, is what gets serialized and signed.
 * The API key travels as a header on the retry policy given to HttpTransport.
 */
using System;
using System.Security.Cryptography;
using System.Text;
using App.Core;
using App.Threading;
using Behaviors;
using Core;
using Logging;
using Text2;

namespace Sessions
{
	public class SignedApiClient : ApiClientBase, IDisposable
	{
		#region Fields

		private readonly Uri endpoint;

		private readonly HMACSHA1 signer;

		private readonly HttpTransport transport;

		private readonly Serializer serializer = new Serializer (null);

		private readonly UTF8Encoding encoding = new UTF8Encoding ();

		#endregion

		#region Constructors

		/// <summary>
		/// Initializes a new instance of the <see cref="SignedApiClient"/> class.
		/// </summary>
		/// <param name="endpoint">Endpoint.</param>
		/// <param name="apiKey">Api key.</param>
		/// <param name="secret">Secret.</param>
		public SignedApiClient (Uri endpoint, string apiKey, string secret)
		{
			this.endpoint = endpoint;
			// Every body sent later is signed with this one signer, so Dispose must not run while
			// requests are still being built.
			this.signer = Checksum.CreateHmac (secret);

			var policy = new TimedRetryPolicy (0);
			// The header is added to the policy before the transport is created from that policy.
			policy.Headers ().Add (Messages2.TP (), apiKey);

			this.transport = new HttpTransport (policy, this.endpoint);
		}

		#endregion

		#region Delegates

		/// <summary>
		/// Server Response
		/// </summary>
		/// <param name="user">User.</param>
		/// <param name="callback">Callback.</param>
		public void Identify (UserReference user, Action<Priority, PurchaseInfo> callback)
		{
			var request = new IdentityRequest {
				UserId = user.UserId
			};

			this.Send (request, OnIdentified);
		}

		private void OnIdentified (ApiResult result)
		{
		}

		/// <summary>
		/// Server Response
		/// </summary>
		/// <param name="info">Purchase.</param>
		/// <param name="callback">Callback.</param>
		public void SendPing (PurchaseInfo info, Action<Priority, PurchaseInfo> callback)
		{
			var request = new LookupRequest (Messages2.Ob ()) {
				Id = new long? (177)
			};

			this.Send (request, OnPinged);
		}

		private void OnPinged (ApiResult result)
		{
		}

		/// <summary>
		/// Server Response
		/// </summary>
		/// <param name="info">Purchase.</param>
		/// <param name="callback">Callback.</param>
		public void SendPurchase (PurchaseInfo info, Action<Priority, PurchaseInfo> callback)
		{
			var request = new LookupRequest (Messages2.mp ()) {
				Id = info.Id,
			};
			// DataRequest copies the action, the timestamp and Id from the lookup request. Data
			// entries are added only for values that are present.
			var data = new DataRequest (request);
			if (!string.IsNullOrEmpty (info.ProductId)) {
				data.Data [Messages2.Gx ()] = info.ProductId;
			}
			if (info.Amount.HasValue) {
				// Amount is converted with UnixTime.TicksToSeconds before it is stored in Data.
				data.Data [Messages2.Tp ()] = UnixTime.TicksToSeconds (info.Amount.Value);
			}

			// The path comes from the lookup request, but the serialized and signed body is the
			// DataRequest payload.
			this.Send (request, data, OnPurchaseSent);
		}

		private void OnPurchaseSent (ApiResult result)
		{
		}

		/// <summary>
		/// Server Response
		/// </summary>
		/// <param name="message">Message.</param>
		/// <param name="callback">Callback.</param>
		public void SendMessage (MessageResult message, Action<Priority, MessageResult> callback)
		{
		}

		#endregion

		#region Methods

		/// <summary>
		/// Serializes the request, hashes its UTF-8 bytes, and hands the callback, the body and the
		/// Base64 hash to the transport's Get at the request's slash-terminated path.
		/// </summary>
		private void Send (TrackedRequest request, Action<ApiResult> callback = null)
		{
			var body = this.serializer.Serialize (request);
			var hash = this.signer.ComputeHash (this.encoding.GetBytes (body));
			this.transport.Get<string> (request.GetPath (), new object[] { 
				callback,
				body,
				Convert.ToBase64String (hash)
			});
		}

		/// <summary>
		/// Works the same way as the Get overload but serializes the payload instead of the
		/// request. It calls Post with an empty string as the second argument.
		/// </summary>
		private void Send (TrackedRequest request, RequestBase payload, Action<ApiResult> callback = null)
		{
			var body = this.serializer.Serialize (payload);
			var hash = this.signer.ComputeHash (this.encoding.GetBytes (body));
			this.transport.Post<string> (request.GetPath (), string.Empty, new object[] { 
				callback,
				body,
				Convert.ToBase64String (hash)
			});
		}

		/// <summary>
		/// Releases all resource used by the <see cref="SignedApiClient"/> object.
		/// </summary>
		public void Dispose ()
		{
			((IDisposable)this.signer).Dispose ();
			// Only the signer is disposed here; the transport is left untouched.
			System.GC.SuppressFinalize (this);
		}

		#endregion
	}
}
