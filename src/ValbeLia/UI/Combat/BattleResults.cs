/*
 * Shows the end-of-combat results screen for the local player. While enabled, it listens for
 * sequenced combat callbacks. On an EndCombat message it takes the Reward effect, fills the title,
 * gold, rating, experience and chest widgets, and starts a timed coroutine. That coroutine shows
 * the chest panel or the summary panel and advances through them if no button is pressed.
 * OnOkButton closes both panels, fades out the music, shows a rating popup and loads the menu
 * behind a screen fader.
 */
using UnityEngine.EventSystems;

namespace ValbeLia.UI.Combat
{
    using UnityEngine;
    using UnityEngine.UI;
    using System.Collections;
    using System.Collections.Generic;
    using static CombatSystem.Encounter;
    using static Networking.Message;
    using static global::Inventory.Chests;

    public class BattleResults : MonoBehaviour
    {
        /// <summary>
        /// Inspector entry pairing a chest type with its display label and icon; each Type may
        /// appear only once in ChestList, since Start adds them by key.
        /// </summary>
        [System.Serializable]
        public class ChestInfo
        {
            public ChestTypes Type;
            public string Label;
            public Sprite Icon;
        }

        /// <summary>
        /// Static lookup rebuilt from ChestList in Start; it is indexed directly by reward.Chest,
        /// so ChestList needs an entry for every chest type a reward can carry, None included.
        /// </summary>
        private static Dictionary<ChestTypes, ChestInfo> ChestInfoDict = new Dictionary<ChestTypes, ChestInfo>();
        private static Dictionary<global::CombatSystem.Effect.Reward.RewardType, string> Reward2Title = new Dictionary<global::CombatSystem.Effect.Reward.RewardType, string>()
        {
            { global::CombatSystem.Effect.Reward.RewardType.Draw, "Ничья" },
            { global::CombatSystem.Effect.Reward.RewardType.Defeat, "Поражение" },
            { global::CombatSystem.Effect.Reward.RewardType.Victory, "Победа"}
        };

        private CombatSystem.Effect.Reward reward;
        public RectTransform resultsPanel;
        public Text TitleText;
        public Image ChestImage;
        public Text ChestText;
        public List<ChestInfo> ChestList;
        public int ErrorTextSize = 23;

        [Space(10)]
        public RectTransform resultsPanel2;
        public Text TitleText2;
        public Text RatingText;
        public Text RatingValue;
        public Text GoldText;
        public Text ExpText;
        public Color positiveColor1;
        public Color positiveColor2;
        public Color negativeColor1;
        public Color negativeColor2;

        /// <summary>
        /// Static so the local fighter's combat count from the last EndCombat survives until
        /// OnOkButton passes it to the rating popup.
        /// </summary>
        private static int _CombatCount = 1;

        private void Start()
        {
            // Clearing first keeps a newly created instance from adding keys that a previous
            // instance already put into the shared dictionary.
            ChestInfoDict.Clear();
            foreach (var chestInfo in ChestList)
            {
                ChestInfoDict.Add(chestInfo.Type, chestInfo);
            }
        }

        private void OnEnable()
        {
            // Subscribing only while enabled, and unsubscribing in OnDisable, keeps the static
            // event from calling into a disabled or destroyed object.
            CombatSceneManager.CombatCallbackSequencedEvent += OnCombatCallbackSequenced;
        }

        private void OnDisable()
        {
            CombatSceneManager.CombatCallbackSequencedEvent -= OnCombatCallbackSequenced;
        }

        private void OnCombatCallbackSequenced(CombatCallback message)
        {
            if (message.OpCode == CombatCallback.OperationCodes.EndCombat)
            {
                // Takes the first Reward among the message effects; the as-cast yields null when
                // there is none.
                reward = message.Effects.Find(effect => effect is CombatSystem.Effect.Reward) as CombatSystem.Effect.Reward;
                if (reward == null)
                {
                    Debug.LogWarning("Can't to find rewards in EndCombat message!");
                    // Falls back to a default reward so the screen can still be filled.
                    reward = new global::CombatSystem.Effect.Reward();
                }

                TitleText.text = Reward2Title[reward.Type];
                TitleText2.text = Reward2Title[reward.Type];

                GoldText.text = "+" + reward.Gold;
                // The whole gold row, which is the text's parent, is hidden when no gold was won.
                GoldText.transform.parent.gameObject.SetActive(reward.Gold != 0);

                Fighter fighter = CurrentEncounter.Fighters.Find(f => f.UserName == LoginState.UserName);
                _CombatCount = fighter.CombatCount;
                if (fighter.Calibration)
                {
                    RatingText.text = string.Empty;
                    // During calibration the screen shows progress instead of a delta; for
                    // example, CombatCount 3 displays 4/10.
                    RatingValue.text = string.Format("К.Р. - {0}/{1}", fighter.CombatCount+1, 10);
                }
                else
                {
                    var fontGradient = RatingValue.GetComponent<UGUI_FontGradient>();
                    // A positive delta gets a "+" and the positive gradient; zero or negative uses
                    // the negative colors, and a negative number supplies its own minus sign.
                    if (reward.RatingDelta > 0)
                    {
                        fontGradient.SetColors(positiveColor1, positiveColor2);
                        RatingValue.text = "+";
                    }
                    else
                    {
                        fontGradient.SetColors(negativeColor1, negativeColor2);
                        RatingValue.text = string.Empty;
                    }
                    RatingValue.text += reward.RatingDelta.ToString("0");
                }
                ExpText.text = "+" + reward.Experience;

                ChestImage.sprite = ChestInfoDict[reward.Chest].Icon;
                // A chest was earned but not added, so the chest text switches to error styling
                // and a smaller font.
                if (reward.Chest != ChestTypes.None && !reward.isChestAdded)
                {
                    UGUI_FontGradient fontGradient = ChestText.GetComponent<UGUI_FontGradient>();
                    fontGradient.SetColors(negativeColor1, negativeColor2);
                    ChestText.fontSize = ErrorTextSize;
                    ChestText.text = "Отсутствует место для сундука!";
                }
                else
                {
                    ChestText.text = ChestInfoDict[reward.Chest].Label;
                }

                // Started by name so that OnOkButton can stop it by the same name.
                StartCoroutine("ShowBattleResultsDelayed");
            }
        }


        IEnumerator ShowBattleResultsDelayed()
        {
            yield return new WaitForSeconds(2);

            AudioManager.Play(AudioManager.SoundType.EndCombat);

            AbilityMenu.Instance.CloseMenu();
            
            // With no chest, the chest panel is skipped and the summary opens directly.
            if (reward.Chest == ChestTypes.None)
            {
                resultsPanel2.gameObject.SetActive(true);
            }
            else
            {
                resultsPanel.gameObject.SetActive(true);
            }
            yield return new WaitForSeconds(5);

            if (resultsPanel.gameObject.activeSelf)
            {
                OnNextButton();
            }

            // Timeline with a chest: the chest panel opens at 2s, the summary at 7s, and it closes
            // at 17s. Without a chest, the summary opens at 2s and closes at 7s.
            if (reward.Chest != ChestTypes.None)
            {
                yield return new WaitForSeconds(10);
            }

            if (resultsPanel2.gameObject.activeSelf)
            {
                OnOkButton();
            }
        }

        public void OnNextButton()
        {
            resultsPanel.gameObject.SetActive(false);
            resultsPanel2.gameObject.SetActive(true);
            AudioManager.Play(AudioManager.SoundType.Click);
        }

        public void OnOkButton()
        {
            resultsPanel.gameObject.SetActive(false);
            resultsPanel2.gameObject.SetActive(false);
			// Stops the pending timer so a manual OK is not followed by a second automatic one.
			StopCoroutine ("ShowBattleResultsDelayed");
            StartCoroutine("StopMusic");
            AudioManager.Play(AudioManager.SoundType.Click);

            RaitUsPopUp.Show(_CombatCount);

            // The scene switch runs once the fader finishes; by then this object may be destroyed,
            // which the Unity null check on transform guards against.
            ScreenFader.ShowFader(delegate
            {

                SceneManager.LoadScene(SceneManager.Scenes.Menu, true);
                if (transform)
                {
                    transform.parent.parent.GetComponent<Linker>().ActivateLink("Lobby", true);
                }
            });
        }

        /// <summary>
        /// Lowers the volume linearly in 10 steps spaced 0.1s apart, then stops the source; for
        /// example, a volume of 0.8 drops by 0.08 per step. Nothing happens if the camera has no
        /// enabled AudioSource.
        /// </summary>
        IEnumerator StopMusic()
        {
            AudioSource musicSource = Camera.main.GetComponent<AudioSource>();
            if (musicSource && musicSource.enabled)
            {
                int steps = 10;
                float volumeStep = musicSource.volume / steps;
                for (int i = 0; i < steps; i++)
                {
                    musicSource.volume -= volumeStep;
                    yield return new WaitForSeconds(.1f);
                }
                musicSource.Stop();
            }
        }
    }
}
