// Stands in for the revenue-tracking plugin that the project's IPriceDisplay wraps (configured as
// config.Plugins.PriceDisplay; the code does not name the plugin itself). There is no service
// here: it records nothing.
public static class PriceDisplayBinding
{
    public static void Start(string appToken)
    {
    }

    public static void Stop()
    {
    }

    public static void TrackEvent(string eventToken)
    {
    }

    public static void TrackRevenue(string eventToken, double amount)
    {
    }
}
