/*
 * Settings window that ties toggles and a quality slider to flags saved in PlayerPrefs as 1 or 0,
 * and applies them to the main camera and to audio. Sounds and Music also keep a nullable static
 * cache, so their PlayerPrefs keys are read once and then served from memory. Start copies the
 * saved values into the controls before adding listeners, so setting them doesn't trigger a write.
 * It also wires swipe handlers that step the slider. Toggle changes write the settings back and
 * call ApplySettings, which is static and works without an open window.
 */
using System;
using static Networking.Message;
using UnityEngine;

using PlayerPrefs = UnityEngine.PlayerPrefs;
using Random = UnityEngine.Random;
using UnityEngine.UI;
using UnityEngine.EventSystems;


namespace ValbeLia.UI
{
    public class SettingsState : BluredWindow, IEndDragHandler, IDragHandler
    {
        private static bool? _isSoundsOn;
        private static bool? _isMusicOn;

        /// <summary>
        /// Missing keys read as off for these four flags. Sounds and Music below default to on.
        /// </summary>
        private static bool PostEffects{get {return PlayerPrefs.GetInt("PostEffects", 0) > 0;}set{PlayerPrefs.SetInt("PostEffects", value ? 1 : 0);}}
		public static bool TimeScale{get {return PlayerPrefs.GetInt("TimeScale", 0) > 0;}set{PlayerPrefs.SetInt("TimeScale", value ? 1 : 0);}}
        public static bool ShowDebug{get {return PlayerPrefs.GetInt("ShowDebug", 0) > 0;}set{PlayerPrefs.SetInt("ShowDebug", value ? 1 : 0);}}
        private static bool AntiAliasing{get {return PlayerPrefs.GetInt("Antialiasing", 0) > 0;}set{PlayerPrefs.SetInt("Antialiasing", value ? 1 : 0);}}
        /// <summary>
        /// The first read caches the PlayerPrefs value. The setter updates both the cache and
        /// PlayerPrefs.
        /// </summary>
        public static bool Sounds{get {return (_isSoundsOn ?? (_isSoundsOn = PlayerPrefs.GetInt("Sounds", 1) > 0)).Value;}set {_isSoundsOn = value;PlayerPrefs.SetInt("Sounds", value ? 1 : 0);}}
        public static bool Music{get{return (_isMusicOn ?? (_isMusicOn = PlayerPrefs.GetInt("Music", 1) > 0)).Value;}set{_isMusicOn = value;PlayerPrefs.SetInt("Music", value ? 1 : 0);}}

        public Toggle PostEffectsToggle;
        public Toggle TimeScaleToggle;
        public Toggle AntialiasingToggle;

        public Toggle SoundsToggle;
        public Toggle MusicToggle;

        public Slider QualitySlider;
        public DragHandler SliderSwipeHandler;

        public UIState PromoCodeState;


        private void Start()
        {
            AudioManager.Play(AudioManager.SoundType.Click);
            // Each control gets its value before its listener is added, so this startup assignment
            // doesn't call OnValueChanged.
            PostEffectsToggle.isOn = PostEffects;
            PostEffectsToggle.onValueChanged.AddListener((bool value) => { OnValueChanged(); });
            TimeScaleToggle.isOn = TimeScale;
            TimeScaleToggle.onValueChanged.AddListener((bool value) => { OnValueChanged(); });
            AntialiasingToggle.isOn = AntiAliasing;
            AntialiasingToggle.onValueChanged.AddListener((bool value) => { OnValueChanged(); });

            SoundsToggle.isOn = Sounds;
            // Only the sounds toggle uses OnSoundsChanged. The other four all use OnValueChanged.
            SoundsToggle.onValueChanged.AddListener((bool value) => { OnSoundsChanged(); });
            MusicToggle.isOn = Music;
            MusicToggle.onValueChanged.AddListener((bool value) => { OnValueChanged(); });

            // The slider holds Unity's current quality level index.
            QualitySlider.value = QualitySettings.GetQualityLevel();
            SliderSwipeHandler.OnLeftSwipe = () =>
            {
                // Each swipe moves one level and stays inside the slider range; at the maximum, a
                // right swipe leaves the value unchanged.
                var v = QualitySlider.value - 1;
                QualitySlider.value = v < QualitySlider.minValue ? QualitySlider.minValue : v;
            };
            SliderSwipeHandler.OnRightSwipe = () =>
            {
                var v = QualitySlider.value + 1;
                QualitySlider.value = v > QualitySlider.maxValue ? QualitySlider.maxValue : v;
            };
            StartCoroutine(ShowSlowly());
        }

        public void OnCloseButton()
        {
            AudioManager.Play(AudioManager.SoundType.Close);
            StopAllCoroutines();
            StartCoroutine(HideSlowly(() => { transform.parent.GetComponent<Linker>().ActivateLink("OnClose", false); }));
        }

        public void OnPromoCodeButton(GameObject sender)
        {
            var promoCodeOwnedKey = "PromoCodeOwned";
            // The flag is saved as a string and compared with true.ToString(), which is "True".
            if (PlayerPrefs.HasKey(promoCodeOwnedKey) && PlayerPrefs.GetString(promoCodeOwnedKey) == true.ToString())
                Tooltip.Show(sender.transform.position + sender.transform.TransformVector(new Vector3(35,29)), "Вы уже использовали промокод");
            else
            {
                AudioManager.Play(AudioManager.SoundType.Click);
                PromoCodeState.Activate(false);
            }
        }

        public void OnPoliicyButton()
        {
            Application.OpenURL("http://www.studio-site.example");
        }

        public void OnValueChanged()
        {
            // This checks the saved value before the writes below, so turning sound off with this
            // handler still plays the switch sound.
            if(Sounds)
                AudioManager.Play(AudioManager.SoundType.Switch);

            // All five toggles are written back, not just the one that changed.
            PostEffects = PostEffectsToggle.isOn;
            TimeScale = TimeScaleToggle.isOn;
            AntiAliasing = AntialiasingToggle.isOn;
            Sounds = SoundsToggle.isOn;
            Music = MusicToggle.isOn;
            Debug.Log("SettingsState OnValueChanged()");
            ApplySettings();
        }

        private void OnSoundsChanged()
        {
            // Applying first means turning sound on plays the switch sound, and turning it off
            // stays silent.
            Sounds = SoundsToggle.isOn;
            ApplySettings();
            if(Sounds)
                AudioManager.Play(AudioManager.SoundType.Switch);
        }

        public void OnQualitySliderChanged()
        {
            // The slide sound plays only while _isVisible is true. The quality level is applied
            // either way.
            if (_isVisible)
                AudioManager.Play(AudioManager.SoundType.Slide);

            // The float slider value is rounded to the nearest whole quality level.
            ApplicationManager.SetGraphicsQuality(Mathf.RoundToInt(QualitySlider.value));
        }

        public static void ApplySettings()
        {
            var showPostEffects = PostEffects;
            var effects = Camera.main.GetComponents<UnityStandardAssets.ImageEffects.PostEffectsBase>();
            if (effects != null)
            {
                foreach (var e in effects)
                {
                    // On platforms other than Android, ColorCorrectionCurves is skipped and keeps
                    // its current state. On Android it follows the post effects flag like the
                    // others.
                    if (Application.platform != RuntimePlatform.Android && e is UnityStandardAssets.ImageEffects.ColorCorrectionCurves)
                        continue;

                    e.enabled = showPostEffects;
                }
            }

            // The antialiasing effect and the AudioSource on the main camera are optional; if
            // either is missing, it is skipped.
            var antiAliasing = Camera.main.GetComponent<UnityStandardAssets.ImageEffects.Antialiasing>();
            if (antiAliasing)
                antiAliasing.enabled = AntiAliasing;

            // The music flag enables or disables the AudioSource on the main camera.
            var music = Camera.main.GetComponent<AudioSource>();
            if (music)
                music.enabled = Music;

            // The sound-effects flag goes to AudioManager.
            AudioManager.SetState(Sounds);
        }

        #region Drag
        /// <summary>
        /// These handlers are empty; as in the other windows, implementing them keeps drags that
        /// start here from reaching handlers higher in the hierarchy.
        /// </summary>
        public void OnEndDrag(PointerEventData eventData)
        {
        }

        public void OnDrag(PointerEventData eventData)
        {
        }
        #endregion
    }
}
