// Stands in for the Chartboost SDK's Chartboost component: its "more apps" page events. No page
// is ever shown here, so they never fire.
using System;
using UnityEngine;

namespace ChartboostSDK
{
    public class Chartboost : MonoBehaviour
    {
        public event Action<Ht> didCloseMoreApps;
        public event Action<Ht> didDismissMoreApps;
    }
}
