namespace Life.Model
{
    /// <summary>
    /// The persisted settings. A setting is stored under a key holding its number, so the
    /// numbers must not change.
    /// </summary>
    public enum Setting
    {
        AudioMusicToggle,
        AudioMusicVolume,
        AudioEffectsToggle,
        AudioEffectsVolume,
        Locale,
        AnimationToggle,
        GeoCountryCode,
        InstallReferrer,
        AppleCloudToggle,
        GoogleCloudToggle,
        GoogleCloudIdentifier,
        SocialFacebookConnected,
        SocialGooglePlusConnected,
        DeviceTracked,
        ContactId,
        AccountId,
        HonkyTonkCode,
        ApplicationRated,
        MarketPlaceOffers
    }
}
