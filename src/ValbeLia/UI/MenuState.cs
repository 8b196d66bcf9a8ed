/*
 * Handles main menu buttons: an Arena request that also opens the MatchmakingTimer state, switches
 * to the Attributes, Raiting and Mine states, and placeholder tooltips for clan, shop and
 * achievements. The auto-combat and moderator buttons are interactive only when running in the
 * Unity editor.
 */
using System.Collections;
using static Networking.Connection;
using static Networking.Message;
using static Shared.Character;
using UnityEngine;
using UnityEngine.UI;

namespace ValbeLia.UI
{
    public class MenuState : MonoBehaviour
    {
        /// <summary>
        /// Seconds the buttons stay disabled in ButtonAnimation.
        /// </summary>
        private static float ButtonAnimationLength = 0.5f;

        public UIState ArenaState;
        public Transform ArenaSelectionEffect;

        public UIState MineState;

        public Button AutoCombatButton;

        public Button ModeratorButton;

        void Awake()
        {
        }

        void OnEnable()
        {
            // Make AutoCombat button interactable only in Editor
            AutoCombatButton.interactable = Application.isEditor;

            ModeratorButton.interactable = Application.isEditor;
        }

        void OnDisable()
        {
        }

        public void OnArenaClick()
        {
            AudioManager.Play(AudioManager.SoundType.Click);

            // The request and the switch to the timer state happen in one click; the timer enables
            // its cancel button when the server sends an Arena message.
            Networking.Connection.Client.Send(new MatchMaking()
            {
                OpCode = MatchMaking.OperationCodes.Arena
            }, false);
            GetComponent<Linker>().ActivateLink("MatchmakingTimer", false);
        }

        public void OnCharacterButton()
        {
            AudioManager.Play(AudioManager.SoundType.Click);
            GetComponent<Linker>().ActivateLink("Attributes", false);
        }

        public void OnRaitingButton()
        {
            AudioManager.Play(AudioManager.SoundType.Click);
            GetComponent<Linker>().ActivateLink("Raiting", false);
        }
        
        public void OnMineClick()
        {
            MineState.Activate(false);
        }

        /// <summary>
        /// Spawns the effect if one is given, disables every Button under the parent for
        /// ButtonAnimationLength seconds, re-enables them, then activates nextState.
        /// </summary>
        IEnumerator ButtonAnimation(Transform effect, UIState nextState)
        {
            if(effect)
                Instantiate(effect);

            var buttons = transform.parent.GetComponentsInChildren<Button>();
            foreach (var button in buttons)
            {
                button.interactable = false;
            }

            yield return new WaitForSeconds(ButtonAnimationLength);

            foreach (var button in buttons)
            {
                button.interactable = true;
            }

            nextState.Activate(false);
        }

        public void OnClanButton(GameObject sender)
        {
            // The offset goes through TransformVector so the tooltip position follows the button's
            // scale and rotation.
            Tooltip.Show(sender.transform.position + sender.transform.TransformVector(new Vector3(36, 27)), "Клан будет доступен\nв ближайшее время");
        }

        public void OnShopButton(GameObject sender)
        {
            Tooltip.Show(sender.transform.position + sender.transform.TransformVector(new Vector3(36, 28)), "Магазин будет доступен\nв ближайшее время");
        }

        public void OnAchievementButton(GameObject sender)
        {
            Tooltip.Show(sender.transform.position + sender.transform.TransformVector(new Vector3(1, 35)), "Достижения будут доступны\nв ближайшее время");
        }
    }
}
