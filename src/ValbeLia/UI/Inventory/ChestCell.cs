/*
 * Shows or hides a cell's selection highlight by fading SelectImage's alpha to 1 or 0.
 */
using UnityEngine;
using UnityEngine.UI;

namespace ValbeLia.UI.Inventory
{
    public class ChestCell : MonoBehaviour
    {
        public Button Button;    
        public Image IconImage;
        public Text TimerText;

        public Image SelectImage;
        private static float FadeDuration = 0.5f;

        public void UpdateSelection(bool isSelected, bool isAnimated = true)
        {
            float newAlpha = isSelected ? 1 : 0;
            if(isAnimated)
                SelectImage.CrossFadeAlpha(newAlpha, FadeDuration, true);
            else
            {
                // The alpha jumps at once; the fade to the same value replaces any fade still
                // running.
                SelectImage.canvasRenderer.SetAlpha(newAlpha); SelectImage.CrossFadeAlpha(newAlpha, FadeDuration, true);
            }
        }
    }
}
