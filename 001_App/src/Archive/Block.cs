/*
 * Holds the settings for a sync target: enable and read-only flags, local and remote paths, a byte
 * range, an endpoint and a scope, plus client credentials and tokens. Each value is a plain field
 * behind a get/set property with no checks. Nothing keeps MinBytes at or below MaxBytes, and
 * nothing stops the paths from staying null.
 */
namespace Archive
{
	public sealed class
		SyncOptions
	{
		private bool isEnabled;
		private bool isReadOnly;
		private string rootPath;
		private string remotePath;
		private long maxBytes;
		private string clientId;
		private long minBytes;
		private string clientSecret;
		private string accessToken;
		private string refreshToken;
		private string endpoint;
		private string scope;
		/// <summary>
		/// Leaves every string null, both flags false and both byte limits at zero.
		/// </summary>
		public SyncOptions()
		{
		}
		
		/// <summary>
		/// Chains to the two-argument constructor with string.Empty as the client secret, so
		/// ClientSecret ends up empty rather than null.
		/// </summary>
		public SyncOptions(
			string accessToken)
			: this(
				accessToken,
				string.Empty)
		{
		}
		
		public SyncOptions(
			string accessToken,
			string clientSecret)
		{
			ClientSecret =
				clientSecret;
			AccessToken =
				accessToken;
		}
		
		public bool IsEnabled
		{
			get => isEnabled;
			set => isEnabled = value;
		}
		public bool IsReadOnly
		{
			get => isReadOnly;
			set => isReadOnly = value;
		}
		public string RootPath
		{
			get => rootPath;
			set => rootPath = value;
		}
		public string RemotePath
		{
			get => remotePath;
			set => remotePath = value;
		}
		public long MaxBytes
		{
			get => maxBytes;
			set => maxBytes = value;
		}
		public string ClientId
		{
			get => clientId;
			set => clientId = value;
		}
		public long MinBytes
		{
			get => minBytes;
			set => minBytes = value;
		}
		public string ClientSecret
		{
			get => clientSecret;
			set => clientSecret = value;
		}
		public string AccessToken
		{
			get => accessToken;
			set => accessToken = value;
		}
		public string RefreshToken
		{
			get => refreshToken;
			set => refreshToken = value;
		}
		public string Endpoint
		{
			get => endpoint;
			set => endpoint = value;
		}
		public string Scope
		{
			get => scope;
			set => scope = value;
		}
	}
}
