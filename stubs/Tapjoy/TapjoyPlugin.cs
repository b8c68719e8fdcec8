// Stands in for the Tapjoy plugin (offer wall, tap points, full-screen, display and video ads).
// It is part of App because its view events carry the project's FacebookIntegration.IY. There is
// no offer or ad here: the calls show nothing, no event ever fires and no points are earned.
using System;
using FacebookIntegration;
using UnityEngine;

public class TapjoyPlugin : MonoBehaviour
{
    public event Action connectCallSucceeded;
    public event Action connectCallFailed;
    public event Action<int> getTapPointsSucceeded;
    public event Action getTapPointsFailed;
    public event Action<int> spendTapPointsSucceeded;
    public event Action spendTapPointsFailed;
    public event Action awardTapPointsSucceeded;
    public event Action awardTapPointsFailed;
    public event Action<int> tapPointsEarned;
    public event Action getFullScreenAdSucceeded;
    public event Action getFullScreenAdFailed;
    public event Action getDisplayAdSucceeded;
    public event Action getDisplayAdFailed;
    public event Action videoAdStarted;
    public event Action videoAdFailed;
    public event Action videoAdCompleted;
    public event Action<IY> viewOpened;
    public event Action<IY> viewClosed;
    public event Action showOffersFailed;

    public static void RequestTapjoyConnect(string appId, string secretKey)
    {
    }

    public static void ShowOffers()
    {
    }

    public static void GetTapPoints()
    {
    }

    public static void SpendTapPoints(int points)
    {
    }
}
