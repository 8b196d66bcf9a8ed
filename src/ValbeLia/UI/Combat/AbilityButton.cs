/*
 * A toggle entry in the combat ability menu. Switching it on plays a sound and shows its ability
 * in the shared description panel. The deselect handler clears the menu's static selected ability
 * or potion, chosen by the stored action type, which also refreshes that panel.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

namespace ValbeLia.UI.Combat
{
    public class AbilityButton : MonoBehaviour
    {
        [NonSerialized]
        public string ActionName;
        [NonSerialized]
        public CombatSystem.AbilityType ActionType;

        public Image ActionIcon;
        public Text CallDownText;

        public void OnValueChanged(bool value)
        {
            if (value)
            {
                AudioManager.Play(AudioManager.SoundType.Switch);
                AbilityMenu.UpdateDescriptionPanel(ActionName);
            }
        }

        public void OnDeselectClick()
        {
            if (ActionType == CombatSystem.AbilityType.CharacterAbility)
            {
                AbilityMenu.SelectedAbility = null;
            }
            else if (ActionType == CombatSystem.AbilityType.Potion)
            {
                AbilityMenu.SelectedPotion = null;
            }
        }
    }
}
