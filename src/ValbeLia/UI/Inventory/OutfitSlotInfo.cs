/*
 * Fills an outfit slot's info panel: a header, the current and next class with an experience bar,
 * two bonus lines with their gain at the next level, and the cost and time of the next upgrade.
 * UpdateInfo and ShowExpOnly both store the slot in _currentSlot first, because every private
 * update method reads that field and takes no parameter. ShowExpOnly refreshes only the header and
 * experience part and hides the info panel. UpdateInfo also fills the bonuses and then shows
 * either the cost frame or a fixed max-level message.
 */
using System;
using Inventory;
using UnityEngine;
using UnityEngine.UI;
using System.Linq;

namespace ValbeLia.UI.Inventory
{
    public class OutfitSlotInfo : MonoBehaviour
    {
        /// <summary>
        /// Slot last passed to UpdateInfo or ShowExpOnly. All private update methods read it, so it
        /// must be set before any of them runs.
        /// </summary>
        private Outfit.Slot _currentSlot;

        [SerializeField] private Text _headerText;
        [SerializeField] private ProgressBar _expBar;
        [SerializeField] private Text _classText;
        [SerializeField] private Text _nextClassText;

        [Space(10)]
        [SerializeField] private GameObject _infoPanel;
        [SerializeField] private Text _firstBonusText;
        [SerializeField] private Text _firstBonusUpgradeText;
        [SerializeField] private Text _secondBonusText;
        [SerializeField] private Text _secondBonusUpgradeText;

        [Space(10)]
        [SerializeField] private RectTransform _upgradeCostFrame;
        /// <summary>
        /// Filled by index in UpdateUpgradeCost, one entry per sphere in the cost. _resourceCounts
        /// also needs one more entry, right after the spheres, for the gold amount.
        /// </summary>
        [SerializeField] private Image[] _resourceIcons;
        [SerializeField] private Text[] _resourceCounts;
        
        /// <summary>
        /// UpdateUpgradeCost takes the first entry whose Type matches, so every sphere type that
        /// can appear in a cost needs an entry here, or First throws.
        /// </summary>
        [SerializeField] private SphereIcon[] _sphereIcons;
        [SerializeField] private CustomMultilineText _upgradeTimeText;

        [Serializable]
        public class SphereIcon
        {
            public Spheres.SphereType Type;
            public Sprite Icon;
        }

        public void UpdateInfo(Outfit.Slot outfitSlot)
        {
            _currentSlot = outfitSlot;
            UpdateExp();
            _infoPanel.SetActive(true);
            UpdateBonusText();

            // At max level there is nothing to upgrade: the cost frame is hidden and the time text
            // holds a fixed message instead of a duration.
            if (outfitSlot.Level < Outfit.Slot.MaxLevel)
            {
                UpdateUpgradeCost();
                _upgradeCostFrame.gameObject.SetActive(true);
            }
            else
            {
                _upgradeCostFrame.gameObject.SetActive(false);
                _upgradeTimeText.text = "Ваше улучшение достигло\nмаксимального уровня";
            }
        }

        public void ShowExpOnly(Outfit.Slot outfitSlot)
        {
            _currentSlot = outfitSlot;
            UpdateExp();
            _infoPanel.SetActive(false);
        }

        private void UpdateExp()
        {
            _headerText.text = InventoryState.OutfitSlot2SlotName[_currentSlot.Type];

            var classId = _currentSlot.GetClass();
            // Below max level the bar shows progress inside the current class as GetClassLevel
            // divided by 5, so a class level of 3 fills 0.6 of it.
            if (_currentSlot.Level < Outfit.Slot.MaxLevel)
            {
                _classText.text = ((Outfit.ClassType)classId).ToString();
                _nextClassText.text = ((Outfit.ClassType)classId + 1).ToString();
                _expBar.Value = _currentSlot.GetClassLevel() / 5f;
            }
            else
            {
                // At max level the labels step back one class, so the class just reached shows as
                // "next" and the bar is full.
                _classText.text = ((Outfit.ClassType)classId - 1).ToString();
                _nextClassText.text = ((Outfit.ClassType)classId).ToString();
                _expBar.Value = 1;
            }
        }


        private void UpdateBonusText()
        {
            var bonuses = OutfitBonuses.OutfitSlot2Bonuses[_currentSlot.Type];
            // With fewer than two bonuses for this slot type the method returns early and leaves
            // the bonus texts as they were.
            if (bonuses.Bonuses == null || bonuses.Bonuses.Length < 2)
            {
                return;
            }

            var bonus1 = bonuses.Bonuses[0];
            var bonus2 = bonuses.Bonuses[1];

            var oldBonusPart = _currentSlot.GetBonusPart();

            _firstBonusText.text = GetBonusDescription(bonus1, oldBonusPart);
            _secondBonusText.text = GetBonusDescription(bonus2, oldBonusPart);

            if (_currentSlot.Level < Outfit.Slot.MaxLevel)
            {
                // Raises the level for a moment to read the bonus part one level up, then restores
                // it. The upgrade text shows the difference, so 0.2 now and 0.3 next gives 0.1.
                _currentSlot.Level++;
                var upgradePart = _currentSlot.GetBonusPart() - oldBonusPart;
                _currentSlot.Level--;
                _firstBonusUpgradeText.text = bonus1.GetBonusValueText(upgradePart, true, 1);
                _secondBonusUpgradeText.text = bonus2.GetBonusValueText(upgradePart, true, 1);
            }
            else
            {
                _firstBonusUpgradeText.text = string.Empty;
                _secondBonusUpgradeText.text = string.Empty;
            }
        }

        private string GetBonusDescription(Shared.Bonus bonus, float bonusPart)
        {
            // A zero bonus part means there is no value to format in, so the template is shown
            // without its last four characters.
            if (bonusPart == 0)
            {
                var template = bonus.GetDescriptionTemplate();
                return template.Substring(0, template.Length - 4);
            }
            else
            {
                return string.Format(bonus.GetDescriptionTemplate(), bonus.GetBonusValueText(bonusPart, false, 1));
            }
        }
        
        
        
        private void UpdateUpgradeCost()
        {
            var upgradeCost = _currentSlot.GetUpgradeCost();
            
            
            int iconId = 0;
            // iconId counts the spheres written so far. After the loop it points at the count slot
            // right after them, which takes the gold amount.
            foreach (var sphereCostPair in upgradeCost.Spheres)
            {
                var sphereIcon = _sphereIcons.First(
                    si => si.Type == sphereCostPair.Key);
                _resourceIcons[iconId].sprite = sphereIcon.Icon;
                _resourceCounts[iconId].text = sphereCostPair.Value.ToString();
                iconId++;
            }

            _resourceCounts[iconId].text = upgradeCost.Gold.ToString();
            _upgradeTimeText.text = "Время улучшения: " + GetTimeString(upgradeCost.UpgradeTime);
        }

        /// <summary>
        /// Joins the days, hours and minutes components, each followed by its short unit suffix and
        /// skipped when zero. Seconds are dropped, so 1 day 30 minutes gives "1д.30м." and a span
        /// under one minute gives an empty string.
        /// </summary>
        private string GetTimeString(TimeSpan timeSpan)
        {
            var timeString = string.Empty;
            var remainder = timeSpan.Days;
            if (remainder > 0)
            {
                timeString += remainder + "д.";
            }

            remainder = timeSpan.Hours;
            if (remainder > 0)
            {
                timeString += remainder + "ч.";
            }

            remainder = timeSpan.Minutes;
            if (remainder > 0)
            {
                timeString += remainder + "м.";
            }

            return timeString;
        }
    }
}
