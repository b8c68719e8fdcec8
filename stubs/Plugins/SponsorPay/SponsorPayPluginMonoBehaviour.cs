// Stands in for the SponsorPay plugin's SponsorPayPluginMonoBehaviour: the component that creates
// the plugin and keeps it in PluginInstance.
using UnityEngine;

public class SponsorPayPluginMonoBehaviour : MonoBehaviour
{
    public static SponsorPay.SponsorPayPlugin PluginInstance;

    private void Awake()
    {
        if (PluginInstance == null) PluginInstance = new SponsorPay.SponsorPayPlugin();
    }
}
