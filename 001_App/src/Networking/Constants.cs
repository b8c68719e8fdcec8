namespace Networking
{
    /// <summary>
    /// Texts and codes of the tracking client. Each value is its own member name.
    /// </summary>
    public static class Constants
    {
        public const string ARRAY_CL = nameof(ARRAY_CL);
        public const string ARRAY_OBJECT = nameof(ARRAY_OBJECT);
        public const string CHECKSUM_HEADER_FORMAT = nameof(CHECKSUM_HEADER_FORMAT);
        public const string CONNECTION_ERROR_CODE = nameof(CONNECTION_ERROR_CODE);
        public const string EMPTY_STRING = nameof(EMPTY_STRING);
        public const string ERRORS_OK_CODE = nameof(ERRORS_OK_CODE);
        public const string ERRORS_UNAUTH_CLIENT_CODE = nameof(ERRORS_UNAUTH_CLIENT_CODE);
        public const string ERROR_BUNDLE_ID_CODE = nameof(ERROR_BUNDLE_ID_CODE);
        public const string ERROR_UNEXPECTED_TOKEN = nameof(ERROR_UNEXPECTED_TOKEN);
        public const string LOG_MODE_PAYLOAD = nameof(LOG_MODE_PAYLOAD);
        public const string MESSAGE_INSTANT_ERROR = nameof(MESSAGE_INSTANT_ERROR);
        public const string MESSAGE_INSTANT_PAYLOAD = nameof(MESSAGE_INSTANT_PAYLOAD);
        public const string MESSAGE_INSTANT_RESPONSE = nameof(MESSAGE_INSTANT_RESPONSE);
        public const string MESSAGE_INSTANT_TOKEN = nameof(MESSAGE_INSTANT_TOKEN);
        public const string MESSAGE_INSTANT_URL = nameof(MESSAGE_INSTANT_URL);
        public const string MESSAGE_NO_TARGETING_PARAMS = nameof(MESSAGE_NO_TARGETING_PARAMS);
        public const string MESSAGE_QUEUE_AMOUNT = nameof(MESSAGE_QUEUE_AMOUNT);
        public const string MESSAGE_UA_ERROR = nameof(MESSAGE_UA_ERROR);
        public const string POST_URL_DEBUG = nameof(POST_URL_DEBUG);
        public const string POST_URL_LEGAL = nameof(POST_URL_LEGAL);
        public const string POST_URL_RELEASE = nameof(POST_URL_RELEASE);
        public const string POST_URL_SQA = nameof(POST_URL_SQA);
        public const string POST_URL_TEST = nameof(POST_URL_TEST);
        public const string PROXY_ERROR_CODE = nameof(PROXY_ERROR_CODE);
        public const string QUOTE = nameof(QUOTE);
        public const string QUOTE_COLON = nameof(QUOTE_COLON);
        public const string REDIRECT_CODE = nameof(REDIRECT_CODE);
        public const string RETURNED_ERRORS_CODE = nameof(RETURNED_ERRORS_CODE);
        public const string RETURNED_ERROR_CODE = nameof(RETURNED_ERROR_CODE);
        public const string RETURNED_REASON_CODE = nameof(RETURNED_REASON_CODE);
        public const string SECURE_URL_PREFIX = nameof(SECURE_URL_PREFIX);
        public const string SEND_RETURNED_WARNING = nameof(SEND_RETURNED_WARNING);
        public const string SERVER_CODE = nameof(SERVER_CODE);
        public const string SHA1_REPLACE = nameof(SHA1_REPLACE);
        public const string SUCCESS_CODE = nameof(SUCCESS_CODE);
        public const string TOKEN_INTERNAL = nameof(TOKEN_INTERNAL);
        public const string UNITY_HTTP_RESPONSE = nameof(UNITY_HTTP_RESPONSE);
        public const string URL_PREFIX = nameof(URL_PREFIX);
        public const string URL_SEPARATOR = nameof(URL_SEPARATOR);
        public const string USER_ERROR_CODE = nameof(USER_ERROR_CODE);
    }
}
