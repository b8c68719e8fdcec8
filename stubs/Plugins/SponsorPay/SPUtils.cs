// Stands in for the SponsorPay plugin's SPUtils: the warning given where the plugin does not run.
using UnityEngine;

namespace SponsorPay
{
    public static class SPUtils
    {
        public static void printWarningMessage()
        {
            Debug.LogWarning("SponsorPay plugin is not available on this platform.");
        }
    }
}
