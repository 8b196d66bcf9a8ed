/*
 * Holds one rune cell's identifiers, rune type, icon, button and highlight. UpdateSelection fades
 * the highlight's alpha to 1 or 0, or sets it at once. The sprites, used image and UsedIndex are
 * only stored here.
 */
using Inventory;
using UnityEngine;
using UnityEngine.UI;

namespace ValbeLia.UI.Inventory
{
    public class RuneCell : MonoBehaviour
    {
        [HideInInspector] public int CellId;
        public int UID;
        public Runes.RuneType RuneType;
        public Image RuneIcon;
        public Button Button;
        public Image SelectionLight;
        public Sprite SelectionSprite;
        public Sprite UsedSelectionSprite;
        public Image UsedImage;
        [HideInInspector] public int UsedIndex;

        private static float FadeDuration = 0.5f;

        public void UpdateSelection(bool isSelected, bool isAnimate = true)
        {
            float newAlpha = isSelected ? 1 : 0;
            if (isAnimate)
            {
                SelectionLight.CrossFadeAlpha(newAlpha, FadeDuration, true);
            }
            else
            {
                // Without animation the alpha is set at once, and the cross-fade that follows
                // targets the same value.
                SelectionLight.canvasRenderer.SetAlpha(newAlpha);
                SelectionLight.CrossFadeAlpha(newAlpha, FadeDuration, true);
            }
        }
    }
}
