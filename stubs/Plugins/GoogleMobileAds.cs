// Stand-in for the Google Mobile Ads plug-in (GoogleMobileAds.Api): a rewarded video loads when asked and,
// when shown, raises opening, started, rewarded and closed in that order on the player loop.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace GoogleMobileAds.Api
{
    public class MobileAds
    {
        public static void Initialize(string appId)
        {
            Debug.Log("Mobile ads initialized for " + appId);
        }

        public static void SetiOSAppPauseOnBackground(bool pause) { }
    }

    public class AdRequest
    {
        private readonly Dictionary<string, string> _extras;

        private AdRequest(Dictionary<string, string> extras)
        {
            _extras = extras;
        }

        public class Builder
        {
            private readonly Dictionary<string, string> _extras = new Dictionary<string, string>();

            public Builder AddExtra(string key, string value)
            {
                _extras[key] = value;
                return this;
            }

            public AdRequest Build()
            {
                return new AdRequest(new Dictionary<string, string>(_extras));
            }
        }
    }

    public class AdFailedToLoadEventArgs : EventArgs
    {
        public string Message { get; set; }
    }

    public class Reward : EventArgs
    {
        public string Type { get; set; }
        public double Amount { get; set; }
    }

    public class RewardBasedVideoAd
    {
        private static readonly RewardBasedVideoAd _Instance = new RewardBasedVideoAd();
        private bool _isLoaded;

        public event EventHandler<EventArgs> OnAdLoaded;
        public event EventHandler<EventArgs> OnAdOpening;
        public event EventHandler<EventArgs> OnAdStarted;
        public event EventHandler<Reward> OnAdRewarded;
        public event EventHandler<EventArgs> OnAdClosed;
        // Never raised here: a video always loads, and showing it never leaves the application.
        public EventHandler<AdFailedToLoadEventArgs> OnAdFailedToLoad;
        /// <summary>
        /// This and OnAdFailedToLoad are plain delegate fields here, whereas the plug-in declares
        /// both as events.
        /// </summary>
        public EventHandler<EventArgs> OnAdLeavingApplication;

        public static RewardBasedVideoAd Instance { get { return _Instance; } }

        /// <summary>
        /// Both arguments are ignored, so the request's extras are never read.
        /// </summary>
        public void LoadAd(AdRequest request, string adUnitId)
        {
            EngineHost.RunOnMainThread(() =>
            {
                _isLoaded = true;
                OnAdLoaded?.Invoke(this, EventArgs.Empty);
            });
        }

        public bool IsLoaded()
        {
            return _isLoaded;
        }

        public void Show()
        {
            if (!_isLoaded)
                return;
            _isLoaded = false;
            EngineHost.RunOnMainThread(() =>
            {
                OnAdOpening?.Invoke(this, EventArgs.Empty);
                OnAdStarted?.Invoke(this, EventArgs.Empty);
                // The reward is fixed here, whereas the plug-in reports the type and amount set
                // for the ad unit.
                OnAdRewarded?.Invoke(this, new Reward { Type = "reward", Amount = 1 });
                OnAdClosed?.Invoke(this, EventArgs.Empty);
            });
        }
    }
}
