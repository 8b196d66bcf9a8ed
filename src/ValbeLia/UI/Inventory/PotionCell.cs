/*
 * Shows one potion in the potions grid: a count badge, a toner overlay while the count is hidden,
 * and a selection highlight that fades or switches at once. PotionsState drives it and also sets
 * its Button, Toner and TimerText directly.
 */
using Inventory;
using static Networking.Connection;
using static Networking.Message;
using UnityEngine;
using UnityEngine.UI;

namespace ValbeLia.UI.Inventory
{
    public class PotionCell : MonoBehaviour
    {   
        public Potions.PotionType PotionType;
        public Image Icon;
        public Image Toner;
        public Image CountFrame;
        public Text CountText;
        public Text TimerText;
        public Image SelectImage;
        public Button Button;
        private static float FadeDuration = 0.5f;

        public void ShowCount(int count)
        {
            // The toner and the count badge are opposites: showing the count turns the toner off,
            // and HideCount turns it back on.
            Toner.enabled = false;
            CountFrame.gameObject.SetActive(true);
            CountText.text = count.ToString();
        }

        public void HideCount()
        {
            Toner.enabled = true;
            CountFrame.gameObject.SetActive(false);
        }

        public void UpdateSelection(bool isSelected, bool isAnimate = true)
        {
            float newAlpha = isSelected ? 1 : 0;
            if (isAnimate)
            {
                SelectImage.CrossFadeAlpha(newAlpha, FadeDuration, true);
            }
            else
            {
                // Without animation the alpha is set at once, and the cross-fade that follows
                // starts from and ends at that same value.
                SelectImage.canvasRenderer.SetAlpha(newAlpha);
                SelectImage.CrossFadeAlpha(newAlpha, FadeDuration, true);
            }
        }
    }
}
