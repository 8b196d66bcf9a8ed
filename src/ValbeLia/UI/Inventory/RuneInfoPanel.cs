/*
 * Fills a rune info panel with a name and up to four bonus lines. Slots 0–1 and 2–3 of
 * BonusTextList act as pairs: a slot whose partner is shown is right-aligned, and a lone one is
 * centered. Show activates the panel and Hide deactivates it.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace ValbeLia.UI.Inventory
{
    public class RuneInfoPanel : MonoBehaviour
    {
        public CustomMultilineText NameText;

        /// <summary>
        /// Needs at least four entries, because Show indexes slots 0 to 3 whatever the bonus count.
        /// </summary>
        public List<Text> BonusTextList;

        public void Hide()
        {
            this.gameObject.SetActive(false);
        }

        public void Show(String nameText, List<String> bonusTexts)
        {
            this.NameText.text = nameText;
            // Slot 0 is never hidden; with no bonuses it stays active with empty text.
            this.BonusTextList[0].text = bonusTexts.Count > 0 ? bonusTexts[0] : String.Empty;

            if (bonusTexts.Count > 2)
            {
                this.BonusTextList[0].alignment = TextAnchor.MiddleRight;
                this.BonusTextList[1].gameObject.SetActive(true);
                this.BonusTextList[1].text = bonusTexts[1];
                this.BonusTextList[2].gameObject.SetActive(true);
                this.BonusTextList[2].text = bonusTexts[2];
                
                // Example: three bonuses leave slot 2 centered and slot 3 hidden. A fifth or later
                // bonus is never shown.
                if (bonusTexts.Count > 3)
                {
                    this.BonusTextList[2].alignment = TextAnchor.MiddleRight;
                    this.BonusTextList[3].gameObject.SetActive(true);
                    this.BonusTextList[3].text = bonusTexts[3];
                }
                else
                {
                    this.BonusTextList[2].alignment = TextAnchor.MiddleCenter;
                    this.BonusTextList[3].gameObject.SetActive(false);
                }
            }
            else
            {
                // With zero or one bonus, slot 0 is centered; with two, slot 0 is right-aligned
                // beside slot 1.
                this.BonusTextList[0].alignment = bonusTexts.Count > 1 ? TextAnchor.MiddleRight : TextAnchor.MiddleCenter;

                this.BonusTextList[2].gameObject.SetActive(false);
                this.BonusTextList[3].gameObject.SetActive(false);


                if (bonusTexts.Count <= 1)
                {
                    this.BonusTextList[1].gameObject.SetActive(false);
                }
                else
                {
                    this.BonusTextList[1].gameObject.SetActive(true);
                    this.BonusTextList[1].text = bonusTexts[1];
                }
            }

            this.gameObject.SetActive(true);
        }
    }
}
