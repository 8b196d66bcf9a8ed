using System;
using System.Collections;
using System.Collections.Concurrent;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using GoogleMobileAds.Api;

namespace ValbeLia.UI.Inventory {
    public class InventoryInfoPanel : MonoBehaviour {

        public static InventoryInfoPanel instance;
        static float MaxAudioVolume = 1f;
        static float WaitAfterVideoShown = 0.5f;

        private class ADCallBack {
            public EventHandler<EventArgs> Handler;
            public System.Object Sender;
            public EventArgs Args;
            public void Invoke() {
                Handler(Sender, Args);
            }
        }

        private static RewardBasedVideoAd rewardBasedVideo;
        private bool _isCallBacksSetted = false;
        private static bool isInitialized = false;
        private static bool isFinished = false;
        private static ConcurrentQueue<ADCallBack> callbacks = new ConcurrentQueue<ADCallBack>();

        public CustomMultilineText Text;
        public Image SeparatorLine;
        public Button UseButton;
        public Button UseButton2;
        public Button CostButton;
        public Button VideoButton;
        public Image VideoIcon;

        public Action ShowRewardAction;
        public Action ConfirmRewardAction;
        public Action RevertRewardAction;

        private void Awake() {
            instance = this;
            Initialize();
        }

        public void ShowCostButton(string actionText, int cost, UnityEngine.Events.UnityAction onClickAction ) {
            Text[] texts = CostButton.GetComponentsInChildren<Text>();

            texts[0].text = actionText;
            texts[1].text = cost.ToString();

            var buttonRect = CostButton.transform as RectTransform;
            Vector2 deltaSize = buttonRect.sizeDelta;
            deltaSize.x = texts[0].preferredWidth + texts[1].preferredWidth - 200;
            buttonRect.sizeDelta = deltaSize;

            CostButton.onClick.RemoveAllListeners();
            CostButton.onClick.AddListener(delegate () {
                AudioManager.Play(AudioManager.SoundType.Click);
            });
            if(onClickAction != null)
                CostButton.onClick.AddListener( onClickAction );
            CostButton.gameObject.SetActive(true);
            CostButton.interactable = true;
        }
        
        public void ShowVideoPanel(string text, Action confirmRewardAction, Action showRewardAction = null, Action revertRewardAction = null) {
            Text.text = text;
            SeparatorLine.gameObject.SetActive(true);
            VideoButton.GetComponentInChildren<Text>().text = "Смотреть";
            VideoButton.gameObject.SetActive(true);
            StartCoroutine("WaitForVideoLoad");
            ShowRewardAction = showRewardAction;
            RevertRewardAction = revertRewardAction;
            ConfirmRewardAction = confirmRewardAction;
        }

        public void Clear() {
            Text.text = string.Empty;
            SeparatorLine.gameObject.SetActive(false);
            UseButton.gameObject.SetActive(false);
            UseButton2.gameObject.SetActive(false);
            VideoButton.gameObject.SetActive(false);
            CostButton.gameObject.SetActive(false);
        }

        public void OnVideoButton() {
            if (rewardBasedVideo.IsLoaded()) {
                VideoButton.interactable = false;
                StopCoroutine("StopMusicSlowly");
                StopCoroutine("StartMusicSlowly");
                StartCoroutine("StopMusicSlowly");
                rewardBasedVideo.Show();
            }
            else
                MessageBox.Show("Video is not loaded, please wait.");
        }

        IEnumerator StopMusicSlowly() {
            print("StopMusicSlowly");
            float timeToStart = 1f;
            int steps = (int)(timeToStart*5);
            float stepTime = timeToStart / steps;
            float step = MaxAudioVolume / steps;
            AudioSource musicSource = Camera.main.GetComponent<AudioSource>();
            while (musicSource.volume >= step) {
                musicSource.volume -= step;
                yield return new WaitForSeconds(stepTime);
            }
            musicSource.volume = 0f;
        }

        IEnumerator StartMusicSlowly() {
            print("StartMusicSlowly");
            float timeToStart = 1f;
            int steps = (int)(timeToStart * 5);
            float stepTime = timeToStart / steps;
            float step = MaxAudioVolume / steps;
            AudioSource musicSource = Camera.main.GetComponent<AudioSource>();
            while (musicSource.volume <= MaxAudioVolume - step) {
                musicSource.volume += step;
                yield return new WaitForSeconds(stepTime);
            }
            musicSource.volume = MaxAudioVolume;
        }

        
        private void Start() {
            MaxAudioVolume = Camera.main.GetComponent<AudioSource>().volume;
        }

        private void Update() {
            ADCallBack callback;
            while (callbacks.TryDequeue(out callback)) {
                callback.Invoke();
            }
        }

    #region Advertisment
        public static void Initialize() {
            if (isInitialized) {
                Debug.LogWarning("AD SDK already initialized!");
                return;
            }

            Debug.Log("Initialize AD SDK.");

#if UNITY_EDITOR
            string appId = "unused";
#elif UNITY_ANDROID
        string appId = "ADMOB_APP_ID";
#else
        string appId = "unexpected_platform";
#endif

            // Initialize the Google Mobile Ads SDK.
            MobileAds.SetiOSAppPauseOnBackground(true);
            MobileAds.Initialize(appId);

            rewardBasedVideo = RewardBasedVideoAd.Instance;
            isInitialized = true;
            // The first video loads now; each one shown loads the next.
            CacheVideo();
        }

        void OnEnable() {
            if (isInitialized && !_isCallBacksSetted) {
                Debug.Log("SetUpCallBacks reward callbacks");
                rewardBasedVideo.OnAdLoaded += HandleRewardBasedVideoLoaded;
                rewardBasedVideo.OnAdFailedToLoad += HandleRewardBasedVideoFailedToLoad;
                rewardBasedVideo.OnAdOpening += HandleRewardBasedVideoOpened;
                rewardBasedVideo.OnAdStarted += HandleRewardBasedVideoStarted;
                rewardBasedVideo.OnAdRewarded += HandleRewardBasedVideoRewarded;
                rewardBasedVideo.OnAdClosed += HandleRewardBasedVideoClosed;
                rewardBasedVideo.OnAdLeavingApplication += HandleRewardBasedVideoLeftApplication;
                _isCallBacksSetted = true;
            }
        }
        void OnDisable() {
            Debug.Log("Clear reward callbacks");
            rewardBasedVideo.OnAdLoaded -= HandleRewardBasedVideoLoaded;
            rewardBasedVideo.OnAdFailedToLoad -= HandleRewardBasedVideoFailedToLoad;
            rewardBasedVideo.OnAdOpening -= HandleRewardBasedVideoOpened;
            rewardBasedVideo.OnAdStarted -= HandleRewardBasedVideoStarted;
            rewardBasedVideo.OnAdRewarded -= HandleRewardBasedVideoRewarded;
            rewardBasedVideo.OnAdClosed -= HandleRewardBasedVideoClosed;
            rewardBasedVideo.OnAdLeavingApplication -= HandleRewardBasedVideoLeftApplication;
            _isCallBacksSetted = false;
        }

        private static void EnqueueCallback(System.Object sender, EventArgs args, EventHandler<EventArgs> handler) {
            callbacks.Enqueue(new ADCallBack { Handler = handler, Sender = sender, Args = args });
        }

        public static void CacheVideo() {
            if (!isInitialized) {
                Debug.LogWarning("Error! Trying to load AD video while SDK has not initialized.");
                return;
            }
            Debug.Log("Try to load video AD.");
            
#if UNITY_EDITOR
        string adUnitId = "unused";
#elif UNITY_ANDROID
            string adUnitId = "ADMOB_REWARDED_AD_UNIT_ID";
#else
        string adUnitId = "unexpected_platform";
#endif

            // Load the rewarded video ad with our request.
            rewardBasedVideo.LoadAd(CreateAdRequest(), adUnitId);
        }

        static private AdRequest CreateAdRequest() {
            return new AdRequest.Builder().AddExtra("color_bg", "000000").Build();
        }

        void HandleRewardBasedVideoLoaded(System.Object sender, EventArgs args) {
            EnqueueCallback(sender, args, OnRewardBasedVideoLoaded);
        }

        private void OnRewardBasedVideoLoaded(System.Object sender, EventArgs args) {
            print("HandleRewardBasedVideoLoaded event received");
        }

        void HandleRewardBasedVideoFailedToLoad(System.Object sender, EventArgs args) {
            EnqueueCallback(sender, args, OnRewardBasedVideoFailedToLoad);
        }

        private void OnRewardBasedVideoFailedToLoad(System.Object sender, EventArgs args) {
            AdFailedToLoadEventArgs failedArgs = args as AdFailedToLoadEventArgs;
            print("HandleRewardBasedVideoFailedToLoad event received with message: " + failedArgs.Message);
            CacheVideo();
        }

        void HandleRewardBasedVideoOpened(System.Object sender, EventArgs args) {
            EnqueueCallback(sender, args, OnRewardBasedVideoOpened);
        }

        private void OnRewardBasedVideoOpened(System.Object sender, EventArgs args) {
            print("HandleRewardBasedVideoOpened event received");
        }

        void HandleRewardBasedVideoStarted(System.Object sender, EventArgs args) {
            EnqueueCallback(sender, args, OnRewardBasedVideoStarted);
        }

        private void OnRewardBasedVideoStarted(System.Object sender, EventArgs args) {
            print("HandleRewardBasedVideoStarted event received");
            isFinished = false;
            ShowRewardAction.SafeInvoke();
        }

        public IEnumerator WaitForVideoLoad() {
            string videoText = VideoButton.GetComponentInChildren<Text>().text;
            VideoButton.GetComponentInChildren<Text>().text = "Загрузка...";
            VideoIcon.gameObject.SetActive(false);
            VideoButton.interactable = false;
            while (!rewardBasedVideo.IsLoaded()) {
                yield return new WaitForSeconds(0.5f);
            }
            VideoButton.GetComponentInChildren<Text>().text = videoText;
            VideoIcon.gameObject.SetActive(true);
            VideoButton.interactable = true;
        }

        void HandleRewardBasedVideoClosed(System.Object sender, EventArgs args) {
            EnqueueCallback(sender, args, OnRewardBasedVideoClosed);
        }

        private void OnRewardBasedVideoClosed(System.Object sender, EventArgs args) {
            print("HandleRewardBasedVideoClosed event received");

            StopCoroutine("StopMusicSlowly");
            StopCoroutine("StartMusicSlowly");
            StartCoroutine("StartMusicSlowly");

            if (isFinished)
                ConfirmRewardAction.SafeInvoke();
            else
                RevertRewardAction.SafeInvoke();

            CacheVideo();
            StartCoroutine(WaitForVideoLoad());
        }

        public void HandleRewardBasedVideoRewarded(System.Object sender, EventArgs args) {
            EnqueueCallback(sender, args, OnRewardBasedVideoRewarded);
        }

        private void OnRewardBasedVideoRewarded(System.Object sender, EventArgs args) {
            Reward reward = args as Reward;
            string type = reward.Type;
            double amount = reward.Amount;
            print("HandleRewardBasedVideoRewarded event received for " + amount.ToString() + " " + type);
            isFinished = true;
        }

        public void HandleRewardBasedVideoLeftApplication(System.Object sender, EventArgs args) {
            EnqueueCallback(sender, args, OnRewardBasedVideoLeftApplication);
        }

        private void OnRewardBasedVideoLeftApplication(System.Object sender, EventArgs args) {
            print("HandleRewardBasedVideoLeftApplication event received");
        }

        #endregion
    }

}
