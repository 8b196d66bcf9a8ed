/*
 * Runs the potions screen: each time it is enabled it asks the server for the player's potions,
 * keeps the reply in _potions and redraws every cell with its count, whether it can be pressed,
 * and a countdown while a potion's effect is active. Clicking a cell selects it and fills the
 * name, description and use button. Using a potion spends one locally, sends a use message and
 * redraws shortly after. _isUIEnabled blocks clicks from a use until the next server reply or
 * activation, and the parent InventoryState is cleared so only one grid holds a selection.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Inventory;
using static Networking.Connection;
using static Networking.Message;
using UnityEngine;
using UnityEngine.UI;

namespace ValbeLia.UI.Inventory
{
    public class PotionsState : MonoBehaviour, ISelectionGrid
    {
        /// <summary>
        /// Cells keyed by potion type, built from CellLinks in Awake. A later cell with the same
        /// type replaces an earlier one.
        /// </summary>
        private Dictionary<Potions.PotionType, PotionCell> _cells;
        private Potions _potions;
        
        public InventoryState ParentInventory;
        public List<PotionCell> CellLinks;
        public Button UseButton;
        public CustomMultilineText NameText;
        public CustomMultilineText DescrText;
        public GameObject InfoPanel;

        /// <summary>
        /// Index into CellLinks of the selected cell, or -1 when none is selected.
        /// </summary>
        private int _selectedCell = -1;
        private bool _isUIEnabled = true;

        private void Awake()
        {
            _cells = new Dictionary<Potions.PotionType, PotionCell>();
            var id = 0;
            foreach (var cell in CellLinks)
            {
                _cells[cell.PotionType] = cell;
                // The counter is copied to a local so each listener captures its own index, not
                // the final value of id.
                var currentId = id++;
                cell.Button.onClick.AddListener(() => OnCellButton(currentId));
            }
    
            GetComponent<UIState>().ActivateEvent += OnActivate;
            GetComponent<UIState>().DeactivateEvent += OnDeactivate;
        }

        private void Start()
        {
            foreach (var cell in CellLinks)
            {
                cell.UpdateSelection(false, false);
            }
        }

        private void OnEnable()
        {
            // Removing the handler first keeps repeated enables from subscribing it twice.
            Client.EventSystem.PotionsEvent -= OnPotionsMessage;
            Client.EventSystem.PotionsEvent += OnPotionsMessage;
            RequestPotions();
        }

        private void OnDisable()
        {
            Client.EventSystem.PotionsEvent -= OnPotionsMessage;
        }

        public static void RequestPotions()
        {
            var msg = new PotionsMsg
            {
                OpCode = PotionsMsg.OperationCodes.Request,
            };
            Client.Send(msg, true);
        }

        private void OnPotionsMessage(PotionsMsg message)
        {
            if (message.OpCode == PotionsMsg.OperationCodes.Response)
            {
                _potions = message.Potions;
                Debug.Log("Correct time for potions, deltaTime: " + (DateTime.UtcNow - message.ServerTime));
                _potions.CorrectTime(message.ServerTime);
                // The UI is redrawn and unlocked only while the object is active in the hierarchy.
                // Otherwise the stored data waits until OnActivate draws it.
                if (gameObject.activeInHierarchy)
                {
                    _isUIEnabled = true;
                    UpdateUI();
                }
            }
        }

        private void OnActivate()
        {
            UpdateUI();
            ClearSelection(false);
            _isUIEnabled = true;
        }
        
        private void OnDeactivate()
        {
            InventoryInfoPanel.instance.Clear();
        }

        private void UpdateUI()
        {
            Debug.Log("Update Potions UI");
            // Stops all running countdowns first, so each redraw leaves at most one timer per
            // active potion.
            StopAllCoroutines();
            if (_potions != null)
            {
                foreach (var cell in _cells.Values)
                {
                    cell.TimerText.gameObject.SetActive(false);

                    Potions.PotionState potionState;
                    // A type missing from the stock is treated like a zero count: the count is
                    // hidden and the button is disabled.
                    if (!_potions.Stock.TryGetValue(cell.PotionType, out potionState))
                    {
                        cell.HideCount();
                        cell.Button.interactable = false;
                        continue;
                    }

                    if (potionState.Count < 1)
                    {
                        cell.HideCount();
                        cell.Button.interactable = false;
                    }
                    else
                    {
                        cell.ShowCount(potionState.Count);
                        cell.Button.interactable = true;
                    }

                    // A potion whose effect is still running stays disabled with the toner on,
                    // even with stock left, and gets a countdown. It is started by name, and
                    // StopAllCoroutines in the next redraw ends it.
                    if (potionState.ActiveUntil > DateTime.UtcNow)
                    {
                        cell.Button.interactable = false;
                        cell.Toner.enabled = true;
                        StartCoroutine("ShowCellTimer", cell);
                    }

                }

            }
        }

        /// <summary>
        /// Refreshes the label every 0.2 seconds until ActiveUntil passes, then calls UpdateUI so
        /// the cell is redrawn as usable.
        /// </summary>
        private IEnumerator ShowCellTimer(PotionCell cell)
        {
            var activeUntil = _potions.Stock[cell.PotionType].ActiveUntil;
            cell.TimerText.gameObject.SetActive(true);
            var timerSpan = activeUntil - DateTime.UtcNow;
            while (timerSpan.Ticks > 0)
            {
                cell.TimerText.text = GetTimerText(timerSpan);
                yield return new WaitForSeconds(0.2f);
                timerSpan = activeUntil - DateTime.UtcNow;
            }

            UpdateUI();
        }

        private string GetTimerText(TimeSpan timerSpan)
        {
            // Minutes appear only when non-zero and seconds always have two digits, so 65 seconds
            // shows one minute and 05 seconds. Hours are not shown.
            var minutesPart = timerSpan.Minutes > 0 ? timerSpan.Minutes + "м. " : string.Empty;
            return minutesPart + timerSpan.Seconds.ToString("00") + "c.";
        }

        private void OnCellButton(int cellId)
        {
            if (!_isUIEnabled) return;
            
            AudioManager.Play(AudioManager.SoundType.Click);
            Debug.Log("Presed cell with Id: " + cellId);
            SelectCell(cellId);
        }

        private void SelectCell(int cellId)
        {
            // Unhighlights the previous cell in this grid. If nothing here was selected, it asks
            // the parent inventory to clear its own selection instead.
            if (_selectedCell > -1)
            {
                CellLinks[_selectedCell].UpdateSelection(false);
            }
            else if (ParentInventory != null)
            {
                ParentInventory.ClearSelection(true);
            }

            _selectedCell = cellId;
            CellLinks[_selectedCell].UpdateSelection(true);

            var pd = Potions.PotionList[CellLinks[cellId].PotionType];
            NameText.text = pd.Name;
            // Combat potions get a combat-only line and no use button. Others show a fixed
            // one-hour duration and the use button.
            DescrText.text = "Эффект: " + pd.GetDescription() + "\n" +
                             (pd.CombatUse ? "Используется во время боя" : "Время действия: 1ч.");
            InfoPanel.SetActive(true);
            UseButton.gameObject.SetActive(!pd.CombatUse);
        }

        public void ClearSelection(bool isAnimated)
        {
            Debug.Log("Potions ClearSelection()");
            foreach (var cell in CellLinks)
            {
                cell.UpdateSelection(false, isAnimated);
            }

            _selectedCell = -1;
            
            InventoryInfoPanel.instance.Clear();

            InfoPanel.gameObject.SetActive(false);
            UseButton.gameObject.SetActive(false);
        }

        public void OnUseButton()
        {
            Debug.Log("OnUseButton()");
            
            // Locks the UI until a new server reply or OnActivate sets _isUIEnabled again. Use
            // lowers the local stock at once, and the redraw runs 0.1 seconds later. The message
            // reads the selected cell's type, so it is built before _selectedCell is reset.
            if (_isUIEnabled)
            {
                AudioManager.Play(AudioManager.SoundType.Drink);
                _isUIEnabled = false;
                _potions.Stock[CellLinks[_selectedCell].PotionType].Use();
                Invoke("OnUseButtonDelayedPart", 0.1f);
                var msg = new PotionsMsg
                {
                    OpCode = PotionsMsg.OperationCodes.Use,
                    PotionType = CellLinks[_selectedCell].PotionType
                };
                Client.Send(msg, true);
                _selectedCell = -1;
            }
            
        }

        /// <summary>
        /// Called by name through Invoke from OnUseButton.
        /// </summary>
        private void OnUseButtonDelayedPart()
        {
            Debug.Log("OnUseButtonDelayedPart()");
            ClearSelection(false);
            UpdateUI();
        }
    }
}
