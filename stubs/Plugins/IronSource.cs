// Stand-in for the interstitial ad plug-in (IronSource): no ad is ever loaded or shown; tests may raise the event fields.
using System;

public class IronSourceError
{
}

public class IronSource
{
    public static readonly IronSource Agent = new IronSource();

    public void onApplicationPause(bool isPaused)
    {
    }
}

public static class IronSourceEvents
{
    public static Action onInterstitialAdReadyEvent;
    public static Action<IronSourceError> onInterstitialAdLoadFailedEvent;
    public static Action onInterstitialAdShowSucceededEvent;
    public static Action<IronSourceError> onInterstitialAdShowFailedEvent;
    public static Action onInterstitialAdClickedEvent;
    public static Action onInterstitialAdOpenedEvent;
    public static Action onInterstitialAdClosedEvent;
}
