/*
 * Fills one leaderboard row from a RatingEntry: position, name, level derived from experience,
 * rating, an arrow with the position change, and a highlight when the row belongs to the logged-in
 * user. ShowPlayerEntry builds on ShowEntry and, below 10 combats, replaces position, rating and
 * arrow with a calibration progress text.
 */
using System.Collections.Generic;
using Shared;
using UnityEngine;
using UnityEngine.UI;

namespace ValbeLia.UI
{
    public class RaitingRow : MonoBehaviour
    {
        public Text Position;
        public Text UserName;
        public Text Level;
        public Text Raiting;

        [Space(10.0f)]
        public Image DeltaArrow;
        public Text PositionDelta;

        /// <summary>
        /// Index 0 is used for a drop in position and index 1 for a rise, so each list needs two
        /// entries once a change is shown.
        /// </summary>
        public List<Sprite> DeltaArrows;
        public List<Color> DeltaColors;

        public Image CupImage;
        public Text CalibrationText;
        public Text NoPosText;

        public Image PlayerBackground;

        [HideInInspector]
        public RatingEntry RaitingEntry;

        public void ShowEntry(RatingEntry raitingEntry)
        {
            RaitingEntry = raitingEntry;

            Position.text = raitingEntry.Pos + ".";
            UserName.text = raitingEntry.UName;
            int raitingEntryLevel = Shared.Character.Info.ExperienceToLevel(raitingEntry.Exp);
            Level.text = raitingEntryLevel + " ур.";
            Raiting.text = raitingEntry.Rating.ToString("0");

            // Change is previous minus current position, so moving from 7 to 4 gives +3, a rise. A
            // PrevPos of 0 or less yields 100, shown as an up arrow with "99+".
            int posChange = (raitingEntry.PrevPos > 0) ? raitingEntry.PrevPos - raitingEntry.Pos : 100;
            if (posChange == 0)            // no change
            {
                DeltaArrow.gameObject.SetActive(false);
                PositionDelta.gameObject.SetActive(false);
            }
            else
            {
                DeltaArrow.gameObject.SetActive(true);
                PositionDelta.gameObject.SetActive(true);
                if (posChange > 0)
                {
                    DeltaArrow.sprite = DeltaArrows[1];
                    PositionDelta.color = DeltaColors[1];
                }
                else
                {
                    DeltaArrow.sprite = DeltaArrows[0];
                    PositionDelta.color = DeltaColors[0];
                }
                // Changes of 100 or more in either direction show as "99+".
                if (Mathf.Abs(posChange) < 100)
                {
                    PositionDelta.text = Mathf.Abs(posChange).ToString();
                }
                else
                {
                    PositionDelta.text = "99+";
                }
            }

            // For the logged-in user's entry the row's own Image is hidden and PlayerBackground
            // shown instead; other rows get the reverse.
            if (PlayerBackground)
            {
                if (LoginState.UserName == raitingEntry.UName)
                {
                    PlayerBackground.gameObject.SetActive(true);
                    transform.GetComponent<Image>().enabled = false;
                }
                else
                {
                    PlayerBackground.gameObject.SetActive(false);
                    transform.GetComponent<Image>().enabled = true;
                }
            }
        }

        public void ShowPlayerEntry(RatingEntry raitingEntry, int combatCount)
        {
            ShowEntry(raitingEntry);

            // 0..9 - calibration stage
            if (combatCount < 10)
            {
                Position.text = string.Empty;

                DeltaArrow.gameObject.SetActive(false);
                PositionDelta.gameObject.SetActive(false);

                Raiting.text = string.Empty;

                CupImage.enabled = false;
                NoPosText.enabled = true;
                // E.g. 4 combats shows "4/10" after the prefix.
                CalibrationText.text = "К.Р. - " + combatCount + "/" + 10;
                CalibrationText.gameObject.SetActive(true);
            }
            else
            {
                CupImage.enabled = true;

                if (CalibrationText)
                {
                    CalibrationText.gameObject.SetActive(false);
                }

                if (NoPosText)
                {
                    NoPosText.enabled = false;
                }
            }
        }
    }
}
