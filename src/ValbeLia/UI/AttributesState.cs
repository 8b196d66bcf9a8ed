/*
 * Drives the character attributes screen. On start it fills the stat texts from MainState; unless
 * the screen is already marked visible, it also fades in the avatar and animates a blur shader
 * from zero up to the size set on its material. While enabled, Character Set messages refresh the
 * stats. The buttons leave through the parent Linker. The inventory button first subscribes to
 * chest, inventory and rune responses, sends the requests it needs, and polls three response flags
 * before switching. IsVisibleState is static, so it carries across instances and lets a re-entered
 * screen skip the show animation.
 */
using static Inventory.Runes;
using Networking;
using static Networking.Message;
using Character = Networking.Message.Character;
using System.Collections;
using UnityEngine;
using UnityEngine.UI;
using Shared;
using static Shared.Character;
using ValbeLia.UI.Inventory;

namespace ValbeLia.UI
{
    public class AttributesState : MonoBehaviour
    {

        static float ShowTime = 0.4f;
        static float ShowFormAfter = 0.333f;
        /// <summary>
        /// Delay before the form is hidden during the close animation, scaled by RemoveTimeMult:
        /// (0.4 - 0.333) * 1.4 is about 0.094 s into a 0.56 s blur fade-out.
        /// </summary>
        static float HideFormAfter = ShowTime - ShowFormAfter;
        static float RemoveTimeMult = 1.4f;
        static float ButtonDelay = 0.1f;
        /// <summary>
        /// Shared by every instance. ShowSlowly sets it when the blur finishes, HideSlowly and
        /// ChangeCharacterDelayed clear it, and Start reads it to choose between animated and
        /// immediate display.
        /// </summary>
        static bool IsVisibleState = false;

        public Image AvatarImage;
        public Text ExpText;
        public ProgressBar ExpProgressBar;
        public Text HealthText;
        public Text EnergyText;
        public Text StaminaText;
        public Text StrengthText;
        public Text IntellectText;
        public Text AgilityText;
        public Text DefenceText;
        public Text AttackText;
        public Text BRText;
        public Image blurImage;
        /// <summary>
        /// Each flag is set when its response arrives; ActivateInventoryDelayed waits for all three
        /// before opening the inventory.
        /// </summary>
        private bool _chestResponsed;
        private bool _inventoryResponsed;
        private bool _runesResponsed;

        /// <summary>
        /// Lets another screen mark this one as already shown, so the next Start skips the fade and
        /// loads the avatar synchronously.
        /// </summary>
        public static void SetVisibleState(bool value)
        {
            IsVisibleState = value;
        }

        void Start()
        {
            // On a fresh show the avatar loads asynchronously and the blur animates; when already
            // visible the sprite loads at once with no animation.
            if (!IsVisibleState)
            {
                StartCoroutine(LoadAvatarAsync());
                StartCoroutine(ShowSlowly());
                UpdateUI();
            }
            else
            {
                UpdateUI();
                AvatarImage.sprite = Resources.Load<Sprite>("AttributesAvatar/" + MainState.CharacterInfo.CharacterType);
            }
            // Outfit and runes are requested only when not cached; the handlers unsubscribe
            // themselves on a Response and store the result in the shared static state.
            if (ValbeLia.UI.Inventory.InventoryState.PlayerOutfit == null)
            {
                Networking.Connection.Client.EventSystem.InventoryEvent += OnInventoryMessage;
                InventoryState.RequestInventory();
            }
            if (RunesState.PlayerRunes == null)
            {
                Networking.Connection.Client.EventSystem.RunesEvent += OnRunesMessage;
                RunesState.RequestRunes();
            }
        }

        private IEnumerator LoadAvatarAsync()
        {
            // Alpha is zeroed before the load; if no asset is found the previous sprite stays but
            // is still faded back to full alpha.
            AvatarImage.canvasRenderer.SetAlpha(0.0f);
            ResourceRequest request = Resources.LoadAsync<Sprite>("AttributesAvatar/" + MainState.CharacterInfo.CharacterType);
            yield return request;
            if (request.asset)
            {
                AvatarImage.sprite = (request.asset) as Sprite;
            }
            AvatarImage.CrossFadeAlpha(1.0f, 0.01f, true);
        }

        /// <summary>
        /// The subscription lives only while the component is enabled, so a disabled screen gets no
        /// stat refreshes.
        /// </summary>
        void OnEnable()
        {
            Networking.Connection.Client.EventSystem.CharacterEvent += OnCharacter;
        }

        void OnDisable()
        {
            Networking.Connection.Client.EventSystem.CharacterEvent -= OnCharacter;
        }

        IEnumerator ShowSlowly()
        {
            // The form is hidden at once and shown 0.333 s later through Invoke, which finds
            // ShowForm by name, so renaming that method breaks it.
            HideForm();
            Invoke("ShowForm", ShowFormAfter);
            blurImage.raycastTarget = true;

            // The material is copied before _Size is changed so the shared material asset is left
            // alone. Over 0.4 s of real time, unaffected by timeScale, the size goes from 0 to the
            // target; at 0.2 s it is half the target.
            Material blurMat = new Material(blurImage.material);
            blurImage.material = blurMat;
            if (blurMat.HasProperty("_Size"))
            {
                float targetBlurSize = blurMat.GetFloat("_Size");
                float startTime = Time.realtimeSinceStartup;
                while (startTime + ShowTime > Time.realtimeSinceStartup)
                {
                    blurMat.SetFloat("_Size", Mathf.Lerp(0.0f, targetBlurSize, (Time.realtimeSinceStartup - startTime) / ShowTime));
                    yield return null;
                }
                // The loop can end before the fraction reaches 1, so the exact target is set
                // afterwards.
                blurMat.SetFloat("_Size", targetBlurSize);
            }
            IsVisibleState = true;
        }

        IEnumerator HideSlowly(string linkerItemName)
        {
            // Hiding runs 1.4 times slower than showing: the blur fades from its current size to
            // zero over 0.56 s, and only then does the Linker switch to the given link.
            Invoke("HideForm", HideFormAfter * RemoveTimeMult);

            Material blurMat = new Material(blurImage.material);
            blurImage.material = blurMat;
            if (blurMat.HasProperty("_Size"))
            {
                float startBlurSize = blurMat.GetFloat("_Size");
                float startTime = Time.realtimeSinceStartup;
                while (startTime + ShowTime * RemoveTimeMult > Time.realtimeSinceStartup)
                {
                    blurMat.SetFloat("_Size", Mathf.Lerp(startBlurSize, 0.0f, (Time.realtimeSinceStartup - startTime) / (ShowTime * RemoveTimeMult)));
                    yield return null;
                }
                blurMat.SetFloat("_Size", 0.0f);
            }
            IsVisibleState = false;
            transform.parent.GetComponent<Linker>().ActivateLink(linkerItemName, false);
        }

        void ShowForm()
        {
            blurImage.transform.SetChildActivity(true);
            blurImage.raycastTarget = true;
        }

        void HideForm()
        {
            blurImage.transform.SetChildActivity(false);
            blurImage.raycastTarget = false;
        }

        void OnCharacter(Character message)
        {
            if (message.OpCode == Character.OperationCodes.Set)
            {
                UpdateUI();
            }
        }

        void UpdateUI()
        {
            // At or above the max level the bar is full. Otherwise ExperienceCurrent is shown
            // against the span of the current level: if level 2 starts at 100 and level 3 at 250,
            // expRange is 150, and 75 gives 0.5.
            if (MainState.CharacterInfo.Level >= Info.MaxLevel)
            {
                ExpText.text = "1300/1300";
                ExpProgressBar.Value = 1.0f;
            }
            else
            {
                print(Info.LevelToExperience(1) + " " + Info.LevelToExperience(2) + " " + Info.LevelToExperience(3) +
                " " + Info.LevelToExperience(4));
                var startExp = Info.LevelToExperience(MainState.CharacterInfo.Level);
                var expRange = Info.LevelToExperience(MainState.CharacterInfo.Level + 1) - startExp;
                ExpText.text = MainState.CharacterInfo.ExperienceCurrent + "/" + expRange;
                ExpProgressBar.Value = MainState.CharacterInfo.ExperienceCurrent / (float)expRange;
            }
            var attr = MainState.Fighter.Attributes;
            StaminaText.text = attr.Stamina.ToString();
            StrengthText.text = attr.Strength.ToString();
            IntellectText.text = attr.Intellect.ToString();
            AgilityText.text = attr.Agility.ToString();
            // Derived values use the "0" format, so they show as rounded whole numbers.
            HealthText.text = attr.MaxHealth.ToString("0");
            EnergyText.text = attr.MaxEnergy.ToString("0");
            AttackText.text = attr.Attack.ToString("0");
            DefenceText.text = attr.Defense.ToString("0");
            BRText.text = attr.TotalWeight.ToString("0");
        }

        /// <summary>
        /// Formats baseValue as a percentage with one decimal and at least two integer digits, and
        /// adds the increase only when changedValue is larger: 0.1 and 0.25 give "10.0% + 15.0%"
        /// followed by a newline.
        /// </summary>
        string UIPercentValueDescription(float baseValue, float changedValue)
        {
            string stringResult = string.Format("{0}%", (baseValue * 100.0f).ToString("00.0"));
            if (changedValue > baseValue)
            {
                stringResult += string.Format(" + {0}%", ((changedValue - baseValue) * 100.0f).ToString("00.0"));
            }
            return stringResult + "\n";
        }

        public void OnCloseButton()
        {
            AudioManager.Play(AudioManager.SoundType.Close);
            // Stops the running show animation so it cannot set IsVisibleState back to true while
            // the hide runs, and a pending ShowForm so the form stays hidden.
            StopAllCoroutines();
            CancelInvoke("ShowForm");
            // Started by name so the string argument reaches HideSlowly; the OnClose link is
            // activated after the fade.
            StartCoroutine("HideSlowly", "OnClose");
        }

        public void OnChangeCharacter()
        {
            AudioManager.Play(AudioManager.SoundType.Click);
            StopAllCoroutines();
            StartCoroutine("ChangeCharacterDelayed");
        }

        public void OnAbilitiesButton()
        {
            AudioManager.Play(AudioManager.SoundType.Click);
            StopAllCoroutines();
            // Switches at once with no exit animation and leaves IsVisibleState unchanged.
            transform.parent.GetComponent<Linker>().ActivateLink("OnAbilities", false);
        }

        public void OnComboButton()
        {
            AudioManager.Play(AudioManager.SoundType.Click);
            StopAllCoroutines();
            transform.parent.GetComponent<Linker>().ActivateLink("OnCombo", false);
        }

        public void OnInventoryButton()
        {
            AudioManager.Play(AudioManager.SoundType.Click);
            StopAllCoroutines();
            // The inventory screen is marked visible before the data is loaded.
            InventoryState.SetVisibleState(true);
            StartCoroutine(ActivateInventoryDelayed());
        }

        public void OnBattleRatingButton(GameObject sender)
        {
            Tooltip.Show(sender.transform.position + sender.transform.TransformVector(new Vector3(27f, 14f)), "Боевой рейтинг - это общий показатель всех характеристик персонажа");
        }

        private IEnumerator ActivateInventoryDelayed()
        {
            // Each handler is removed before it is added again, so repeated presses do not stack
            // handlers. Chests are always requested; inventory and runes are requested only when
            // their cache is empty, and otherwise their flag is set at once.
            Networking.Connection.Client.EventSystem.ChestsEvent -= OnChestsMessage;
            Networking.Connection.Client.EventSystem.ChestsEvent += OnChestsMessage;
            _chestResponsed = false;
            ChestsState.RequestChests();

            Networking.Connection.Client.EventSystem.InventoryEvent -= OnInventoryMessage;
            if (InventoryState.PlayerOutfit == null)
            {
                Networking.Connection.Client.EventSystem.InventoryEvent += OnInventoryMessage;
                _inventoryResponsed = false;
                InventoryState.RequestInventory();
            }
            else
            {
                _inventoryResponsed = true;
            }

            Networking.Connection.Client.EventSystem.RunesEvent -= OnRunesMessage;
            if (RunesState.PlayerRunes == null)
            {
                Networking.Connection.Client.EventSystem.RunesEvent += OnRunesMessage;
                _runesResponsed = false;
                RunesState.RequestRunes();
            }
            else
            {
                _runesResponsed = true;
            }

            // After the minimum ButtonDelay the flags are checked every 0.2 s, and the switch
            // happens only when all three are true.
            yield return new WaitForSeconds(ButtonDelay);
            while (!_chestResponsed || !_inventoryResponsed || !_runesResponsed)
            {
                yield return new WaitForSeconds(0.2f);
            }
            transform.parent.GetComponent<Linker>().ActivateLink("OnInventory", false);
        }

        private void OnChestsMessage(ChestsMsg message)
        {
            // Handles a single reply: it unsubscribes, then passes the data on to ChestsState.
            Networking.Connection.Client.EventSystem.ChestsEvent -= OnChestsMessage;
            _chestResponsed = true;
            ChestsState.OnChestsMessage(message);
        }

        private void OnInventoryMessage(Networking.Message.Inventory message)
        {
            // Non-Response messages are ignored and the handler stays subscribed. A null outfit
            // still counts as answered but leaves the cache null, so the outfit is requested again
            // next time.
            if (message.OpCode == Networking.Message.Inventory.OperationCodes.Response)
            {
                Networking.Connection.Client.EventSystem.InventoryEvent -= OnInventoryMessage;
                _inventoryResponsed = true;

                if (message.Outfit != null)
                {
                    InventoryState.PlayerOutfit = message.Outfit;
                }
            }
        }

        private void OnRunesMessage(RunesMsg message)
        {
            // Same pattern as inventory; on a non-null payload it also logs each stock rune and
            // the UsedMap as a semicolon-joined list.
            if (message.OpCode == RunesMsg.OperationCodes.Response)
            {
                Networking.Connection.Client.EventSystem.RunesEvent -= OnRunesMessage;
                _runesResponsed = true;

                if (message.Runes != null)
                {
                    RunesState.PlayerRunes = message.Runes;

                    foreach (var rune in message.Runes.Stock)
                    {
                        print("Rune " + rune.Type + " class " + rune.Class + " usedPos: " + rune.UsedPos);
                    }
                    string map = string.Empty; 
                    message.Runes.UsedMap.ForEach((bool b) => map += b + ";" );
                    print("UsedMap " + map);
                }
            }
        }

        private IEnumerator ChangeCharacterDelayed()
        {
            // The icon coroutine runs during the ButtonDelay wait, and waiting on it afterwards
            // ensures the icons are loaded before the switch. Clearing the flag makes the screen
            // animate again when it is next opened.
            CharacterListState.LoadList();
            CharacterTypes lastCharacterType = MainState.CharacterInfo.CharacterType;
            YieldInstruction awaitIcons = StartCoroutine(CharacterListState.LoadIcons(lastCharacterType));
            yield return new WaitForSeconds(ButtonDelay);
            yield return awaitIcons;
            IsVisibleState = false;
            transform.parent.GetComponent<Linker>().ActivateLink("OnChangeCharacter", false);
        }

        public void OnResetButton()
        {
            // Fire-and-forget requests; any resulting Character Set message refreshes the stats
            // through OnCharacter.
            Networking.Connection.Client.Send(new CharacterAttributes() { OpCode = CharacterAttributes.OperationCodes.Reset }, false);
        }

        public void OnExpButton()
        {
            Networking.Connection.Client.Send(new CharacterAttributes() { OpCode = CharacterAttributes.OperationCodes.GiveExp }, false);
        }
    }
}
