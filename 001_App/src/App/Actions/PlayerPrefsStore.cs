namespace App.Actions
{

    /// <summary>
    /// Class PlayerPrefsStore.
    /// </summary>
    public sealed class PlayerPrefsStore : Configuration.IStringMatcher
    {

        #region Constructors

        public PlayerPrefsStore()
        {
        }

        #endregion Constructors

        #region Methods

        /// <summary>
        /// Sets the specified key.
        /// </summary>
        /// <param name="key">The key.</param>
        /// <param name="value">The value.</param>
        /// <returns>Immer <c>true</c>.</returns>
        public System.Boolean Matches(System.String key, System.String value)
        {
            // The value is only held in memory until IsEmpty calls Save or Unity saves on quit.
            UnityEngine.PlayerPrefs.SetString(key, value);
            return true;
        }

        /// <summary>
        /// Gets the specified key.
        /// </summary>
        /// <param name="key">The key.</param>
        /// <returns>The value for the <paramref name="key"/>.</returns>
        public System.String Normalize(System.String key)
        {
            // PlayerPrefs returns an empty string for a missing key, so absent and empty values
            // look alike.
            return UnityEngine.PlayerPrefs.GetString(key);
        }

        /// <summary>
        /// Saves this instance.
        /// </summary>
        /// <returns>Always <c>true</c>.</returns>
        public System.Boolean IsEmpty()
        {
            UnityEngine.PlayerPrefs.Save();
            return true;
        }

        /// <summary>
        /// Resets this instance.
        /// </summary>
        public void Clear()
        {
            // Deletes every PlayerPrefs key of the application, not only those written through
            // this class.
            UnityEngine.PlayerPrefs.DeleteAll();
        }
        #endregion Methods
    }
}
