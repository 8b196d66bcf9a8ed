/*
 * Drives the rune inventory grid. It keeps the player's runes in the static PlayerRunes, draws
 * each slot as a rune, an open empty slot or a closed slot, and shows the actions that fit the
 * selected slot. Runes arrive as a Response through OnRunesMessage, which stores them and redraws
 * the grid. Clicks go through OnRuneButton and SelectCell into UpdateSelection, which rebuilds the
 * info panel and buttons from _selectedId. Use, pull-off and expand send a message and change
 * PlayerRunes locally at once; split waits for a Response that carries a SplitReward.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using System.Linq;
using static Networking.Connection;
using static Networking.Message;
using Inventory;

namespace ValbeLia.UI.Inventory
{
  public class RunesState : MonoBehaviour, ISelectionGrid
  {
    /// <summary>
    /// Sprites for one rune type, with ClassList indexed by the numeric value of a rune's class.
    /// </summary>
    [System.Serializable]
    public class RuneSprites
    {
      public Runes.RuneType Type;
      public List<Sprite> ClassList;
    }

    /// <summary>
    /// Names put into the info title by UpdateSelection; a rune type missing here makes that lookup
    /// throw.
    /// </summary>
    static private Dictionary<Runes.RuneType, string> RuneType2Name = new Dictionary<Runes.RuneType, string>()
    {
      { Runes.RuneType.None,      "пустоты" },
      { Runes.RuneType.Strength,  "ущерба" },
      { Runes.RuneType.Agility,   "удачи" },
      { Runes.RuneType.Intellect, "духа" },
      { Runes.RuneType.Stamina,   "жизни" },
    };

    /// <summary>
    /// Shared across instances and null until the first Response arrives, which is why OnEnable
    /// requests runes only in that case.
    /// </summary>
    static public Runes PlayerRunes;
    static public RunesState Instance;

    /// <summary>
    /// Built in Awake from _sprites, so UpdateUI can only run after Awake; if two entries share a
    /// Type, the later one wins.
    /// </summary>
    public Dictionary<Runes.RuneType, RuneSprites> SpriteMap;  
    /// <summary>
    /// Ordered slot cells. A cell's list position becomes its CellId, which is also its index into
    /// PlayerRunes.Stock; the last cell's visibility is set separately at the end of UpdateUI.
    /// </summary>
    public List<RuneCell> _cells;
    public List<RuneSprites> _sprites;
    public Sprite ClosedSprite;
    public GameObject FirstExpandButton;
    public Button SplitButton;
    public Button SplitButtonBig;
    public Button UseButton;
    public Button PullOffButton;
    public RuneInfoPanel RuneInfo;
    public RuneSplitConfirmation SplitConfirm;
    public RuneSplitReward SplitReward;
    public CustomInfoWindow CantSplitWindow;

    /// <summary>
    /// Index of the selected cell, or -1 when nothing is selected.
    /// </summary>
    int _selectedId = -1;

    void Awake()
    {
      Instance = this;
      SpriteMap = new Dictionary<Runes.RuneType, RuneSprites>(_sprites.Count);
      foreach (RuneSprites rt in _sprites)
      {
        SpriteMap[rt.Type] = rt;
      }
    }

    // Use this for initialization
    void Start()
    {
      int cellId = 0;
      foreach (var cell in _cells)
      {
        cell.CellId = cellId;
        // Clearing first keeps a repeated Start from stacking duplicate handlers; the lambda reads
        // cell.CellId when the click happens.
        cell.Button.onClick.RemoveAllListeners();
        cell.Button.onClick.AddListener(() => { OnRuneButton(cell.CellId); });
        ++cellId;
      }

      GetComponent<UIState>().ActivateEvent += OnActivate;
    }

    void OnEnable()
    {
      // Removing before adding keeps the handler from being subscribed twice if OnEnable runs
      // again.
      Client.EventSystem.RunesEvent -= OnRunesMessage;
      Client.EventSystem.RunesEvent += OnRunesMessage;
      if (PlayerRunes == null)
      {
        RequestRunes();
      }
    }

    void OnDisable()
    {
      Client.EventSystem.RunesEvent -= OnRunesMessage;
    }

    void OnActivate()
    {
      UpdateUI();
      ClearSelection(isAnimated: false);
    }

    void OnRunesMessage(RunesMsg message)
    {
      // Only responses are handled; any other op code is ignored.
      if (message.OpCode == RunesMsg.OperationCodes.Response)
      {
        print("RunesState: On runes response message");

        PlayerRunes = message.Runes;

        // On an active screen with a split reward, the redraw waits until the reward window is
        // confirmed, so the grid changes after the player dismisses it; without a reward it
        // redraws at once.
        if (GetComponent<UIState>().Active)
        {
          if (message.SplitReward != null)
          {
            SplitReward.OnConfirm = () => {
              ClearSelection(isAnimated: false);
              UpdateUI();
              UpdateSelection();
            };
          }
          else
          {
            UpdateUI();
            UpdateSelection();
          }
        }
        else
        {
          // Drops a callback left from an earlier response, so confirming the reward does not
          // redraw a hidden screen.
          SplitReward.OnConfirm = null;
        }

        // The reward window opens whether or not the screen is active.
        if (message.SplitReward != null)
        {
          SplitReward.Show(message.SplitReward.SphereTypes,
                           message.SplitReward.SphereCounts);
        }
      }
    }

    public static void RequestRunes()
    {
      var mess = new RunesMsg()
      {
        OpCode = RunesMsg.OperationCodes.Request
      };
      Client.Send(mess, true);
    }

    void UpdateUI()
    {
      print("Runes update UI");

      // stockId walks the slots in order; usedId numbers the equipped runes in stock order, e.g.
      // equipped runes in slots 1 and 4 get UsedIndex 0 and 1.
      int stockId = 0;
      int usedId = 0;

      // Fills the slots that hold a rune, so _cells needs at least Stock.Count entries; each icon
      // is SpriteMap[type].ClassList[class].
      while (PlayerRunes != null && stockId < PlayerRunes.Stock.Count)
      {
        var rune = PlayerRunes.Stock[stockId];
        var cell = _cells[stockId];

        cell.RuneIcon.sprite = SpriteMap[rune.Type].ClassList[(int)rune.Class];
        cell.UsedImage.gameObject.SetActive(rune.Used);

        if (rune.Used)
        {
          cell.UsedIndex = usedId;
          cell.SelectionLight.sprite = cell.UsedSelectionSprite;
          ++usedId;
        }
        else
        {
          cell.SelectionLight.sprite = cell.SelectionSprite;
        }

        ++stockId;
      }

      // Open slots below StockSize get the class-0 sprite of type None, and the rest get
      // ClosedSprite. Example: Stock.Count 3, StockSize 6 and 10 cells give runes in 0–2, empty
      // slots in 3–5 and closed slots in 6–9.
      for (; stockId < _cells.Count; ++stockId)
      {
        var cell = _cells[stockId];

        if (PlayerRunes != null && PlayerRunes.StockSize > stockId)
        {
          cell.RuneIcon.sprite = SpriteMap[Runes.RuneType.None].ClassList[0];
        }
        else
        {
          cell.RuneIcon.sprite = ClosedSprite;
        }
        cell.UsedImage.gameObject.SetActive(false);
        cell.SelectionLight.sprite = cell.SelectionSprite;
      }

      // The last cell is visible only when StockSize exceeds _cells.Count - 2; with 10 cells,
      // StockSize must be 9 or more.
      _cells[_cells.Count - 1].gameObject.SetActive(
        (PlayerRunes != null && PlayerRunes.StockSize > _cells.Count - 2));
    }

    /// <summary>
    /// Deselects every cell, not just the selected one, then lets UpdateSelection reset the panels
    /// and buttons.
    /// </summary>
    public void ClearSelection(bool isAnimated)
    {
      foreach (var t in _cells)
        t.UpdateSelection(isSelected: false, isAnimate: isAnimated);
      _selectedId = -1;
      UpdateSelection();
    }

    public void SelectCell(int cellId, bool isAnimated)
    {
      // A different earlier selection is cleared first; picking the same cell again keeps it and
      // just reapplies the highlight.
      if (_selectedId >= 0 && _selectedId != cellId)
      {
        ClearSelection(isAnimated);
      }
      _selectedId = cellId;
      _cells[_selectedId].UpdateSelection(isSelected: true, isAnimate: isAnimated);
      UpdateSelection();
    }

    void UpdateSelection()
    {
      // Each call starts from a blank panel state, and the branches below turn on only what fits
      // the selected cell.
      InventoryInfoPanel.instance.Clear();
      RuneInfo.Hide();

      UseButton.transform.parent.SetChildActivity(false);

      InventoryState.SetDecorVisibility(true);

      if (_selectedId == -1)
        return;

      var cell = _cells[_selectedId];

      // Slots at or past StockSize are closed. A crystal price uses the shared cost button wired
      // to OnBuyExpand, and a gold-only price uses FirstExpandButton, whose first two Text
      // children take the label and the gold amount; if the stock cannot grow, nothing is offered.
      if (_selectedId >= PlayerRunes.StockSize)
      {
        Chests.Reward expandCost;
        if (PlayerRunes.IsCanToExpand(out expandCost))
        {
          if (expandCost.Cristals > 0)
          {
            InventoryInfoPanel.instance.ShowCostButton("Открыть",
              expandCost.Cristals,
              OnBuyExpand);
          }
          else
          {
            var text = FirstExpandButton.GetComponentsInChildren<Text>();
            text[0].text = "Открыть";
            text[1].text = expandCost.Gold.ToString();
            FirstExpandButton.SetActive(true);
          }
        }
        InventoryState.HideRuneSelection(true);
      }
      else if (PlayerRunes.Stock.Count > _selectedId)
      {
        // Occupied slot. An open empty slot matches neither branch, but OnRuneButton never selects
        // one.
        var rune = PlayerRunes.Stock[_selectedId];
        // An equipped rune offers only pull-off and highlights its equipped position, UsedPos.
        if (rune.Used)
        {
          PullOffButton.interactable = true;
          PullOffButton.gameObject.SetActive(true);
          InventoryState.ShowRuneSelection(rune.UsedPos);
        }
        else
        {
          // An unequipped rune offers Use and Split while fewer than Runes.MaxUseCount are
          // equipped, and the decor hides while Use is shown; at the limit, only the big Split
          // button appears.
          if (PlayerRunes.UsedCount < Runes.MaxUseCount)
          {
            UseButton.interactable = true;
            UseButton.gameObject.SetActive(true);
            InventoryState.SetDecorVisibility(false);

            SplitButton.interactable = true;
            SplitButton.gameObject.SetActive(true);
          }
          else
          {
            SplitButtonBig.interactable = true;
            SplitButtonBig.gameObject.SetActive(true);
          }

          InventoryState.HideRuneSelection(true);
        }

        RuneInfo.Show(
          string.Format("Руна {0} ({1})", RuneType2Name[rune.Type], rune.Class),
          rune.GetBonusStrings());
      }
    }

    public void OnRuneButton(int cellId)
    {
      // Clicks on open empty slots are ignored; rune slots and closed slots, which lead to
      // expansion, can be selected.
      if (cellId >= PlayerRunes.Stock.Count && cellId < PlayerRunes.StockSize)
        return;

      AudioManager.Play(AudioManager.SoundType.Click);

      SelectCell(cellId, isAnimated: true);
    }

    public void OnBuyExpand()
    {
      AudioManager.Play(AudioManager.SoundType.Click);

      Chests.Reward expandCost;

      // The price is read again and checked against current gold and crystals, so a short balance
      // shows a message instead of sending a request.
      if (PlayerRunes.IsCanToExpand(out expandCost))
      {
        if (expandCost.Gold > MainState.Instance.GetGold() || expandCost.Cristals > MainState.Instance.GetCristals())
        {
          MessageBox.Show("Нужно больше ресурсов для расширения инвентаря.");
          return;
        }

        // The stock grows locally right after sending, without waiting for a reply, and the grid
        // and selection are rebuilt for the new size.
        Client.Send(new RunesMsg()
          {
            OpCode = RunesMsg.OperationCodes.Expand
          }, false);

        PlayerRunes.ExpandStock();

        UpdateUI();

        ClearSelection(isAnimated: false);
      }
      else
      {
        MessageBox.Show("Максимальный размер хранилища, больше увеличивать нельзя.");
      }
    }

    public void OnUseButton()
    {
      AudioManager.Play(AudioManager.SoundType.Click);

      // Disabled at once so a second tap cannot send a duplicate request before the selection
      // clears.
      UseButton.interactable = false;

      print("Runes -> OnUseButton");
      Client.Send(new RunesMsg()
        {
          OpCode = RunesMsg.OperationCodes.Use,
          itemId = _selectedId
        }, false);
      // The rune is equipped locally straight after sending, without waiting for a reply.
      PlayerRunes.UseRune(_selectedId);
      UpdateUI();
      ClearSelection(isAnimated: false);
      // Hands the updated PlayerRunes to InventoryState as a made-up Response, as if the server
      // had sent it.
      InventoryState.OnRunesMessage(new RunesMsg() { OpCode = RunesMsg.OperationCodes.Response, Runes = PlayerRunes });
    }

    public void OnPullOffButton()
    {
      AudioManager.Play(AudioManager.SoundType.Click);

      // Disabled at once to block a duplicate request from a second tap.
      PullOffButton.interactable = false;

      print("Runes -> OnPullOfButton");
      Client.Send(new RunesMsg()
        {
          OpCode = RunesMsg.OperationCodes.PullOff,
          itemId = _selectedId
        }, false);
      // Unequipped locally at once; the equipped-slot highlight is hidden before InventoryState
      // gets the updated runes.
      PlayerRunes.PullOffRune(_selectedId);
      UpdateUI();
      ClearSelection(isAnimated: false);
      InventoryState.HideRuneSelection(isAnimated: false);
      InventoryState.OnRunesMessage(new RunesMsg() { OpCode = RunesMsg.OperationCodes.Response, Runes = PlayerRunes });
    }

    public void OnSplitButton()
    {
      AudioManager.Play(AudioManager.SoundType.Click);

      var curRune = PlayerRunes.Stock[_selectedId];

      // Equipped runes cannot be split; the tooltip appears at the info panel's origin.
      if (curRune.Used)
      {
        Tooltip.Show(
          RuneInfo.transform.TransformPoint(0,0,0), 
          "Это действие невозможно, пока надета руна.");
        return;
      }

      // Stays disabled while the confirmation is open, and only Cancel turns it back on; a
      // successful split comes back as a Response with SplitReward.
      SplitButton.interactable = false;

      // The rune's class sets the minimum and maximum reward counts shown in the confirmation.
      Runes.SplitParams sp = Runes.RuneClass2SplitParams[curRune.Class];

      SplitConfirm.OnConfirm = () => {
        // _selectedId is read when the player confirms, not when the dialog opens.
        int localId = _selectedId;
        Client.Send( new RunesMsg() { OpCode = RunesMsg.OperationCodes.Split, itemId = localId }, false );
      };

      SplitConfirm.OnCancel = () => {
        SplitButton.interactable = true;
      };

      SplitConfirm.Show(sp.MinCount, sp.MaxCount);
    }
  }
}
