/*
 * Debug panel whose buttons send moderator and character requests to the server, and whose two
 * toggles write straight into SettingsState. Requests for crystals, gold, chests and rating set
 * _isUILocked, and a Moder response clears it and announces any chest or reward it carries.
 */
using Consolation;
using static Inventory.Chests;
using static Networking.Connection;
using static Networking.Message;
using UnityEngine;
using UnityEngine.UI;

namespace ValbeLia.UI
{
  public class GodMenu : MonoBehaviour
  {
    /// <summary>
    /// Set to true when a Moder request is sent and back to false when a Moder response arrives.
    /// </summary>
    private bool _isUILocked;
    public Toggle TimeLineToggle;
    public Toggle DebugInfoToggle;

    private void Start()
    {
      // Clearing the listeners leaves only this handler. Because isOn is set afterwards, a changed
      // value runs the handler, which writes the same setting back.
      TimeLineToggle.onValueChanged.RemoveAllListeners();
      TimeLineToggle.onValueChanged.AddListener(OnTimeLineToggle);
      TimeLineToggle.isOn = SettingsState.TimeScale;

      DebugInfoToggle.onValueChanged.RemoveAllListeners();
      DebugInfoToggle.onValueChanged.AddListener(OnDebuInfoToggle);
      DebugInfoToggle.isOn = SettingsState.ShowDebug;
    }

    private void OnEnable()
    {
      Client.EventSystem.ModerEvent -= OnModerEvent;
      Client.EventSystem.ModerEvent += OnModerEvent;
    }

    private void OnDisable()
    {
      Client.EventSystem.ModerEvent -= OnModerEvent;
    }

    private void OnModerEvent(Moder message)
    {
      if (message.OpCode == Moder.OperationCodes.Response)
      {
        _isUILocked = false;

        // One response may carry both a chest and a reward, and then two boxes are shown.
        if (message.ChestType != ChestTypes.None)
        {
          MessageBox.Show("Получен " + message.ChestType + " сундук.");
        }
        if (message.Reward != null)
        {
          MessageBox.Show("Получено " + message.Reward + ".");
        }
      }
    }

    public void OnCristalsButton()
    {
      _isUILocked = true;
      Client.Send(new Moder
                  {
                    OpCode = Moder.OperationCodes.Request,
                    Reward = new Reward
                    {
                      Cristals = 500
                    }
                  }, true);
    }

    public void OnGoldButton()
    {
      _isUILocked = true;
      Client.Send(new Moder
                  {
                    OpCode = Moder.OperationCodes.Request,
                    Reward = new Reward
                    {
                      Gold = 10000
                    }
                  }, true);
    }

    public void OnChestButton(string chestTypeName)
    {
      // Parses the button's name case-insensitively. An unknown name throws before the lock is set
      // or anything is sent.
      ChestTypes type = (ChestTypes)System.Enum.Parse(typeof(ChestTypes), chestTypeName, true);
      _isUILocked = true;
      Client.Send(new Moder
                  {
                    OpCode = Moder.OperationCodes.Request,
                    ChestType = type
                  }, true);
    }

    /// <summary>
    /// Attribute requests neither set the lock nor produce a Moder response here.
    /// </summary>
    public void OnChracterResetButton()
    {
      Client.Send(new CharacterAttributes
                  {
                    OpCode = CharacterAttributes.OperationCodes.Reset
                  }, false);
    }

    public void OnLevelUpButton()
    {
      Client.Send(new CharacterAttributes
                  {
                    OpCode = CharacterAttributes.OperationCodes.GiveExp
                  }, false);
    }

    /// <summary>
    /// Sends an absolute rating of 1000, not a change.
    /// </summary>
    public void OnRatingReset()
    {
      _isUILocked = true;
      Client.Send(new Moder
                  {
                    OpCode = Moder.OperationCodes.Rating,
                    Amount = 1000
                  }, true);
    }

    public void OnRatingIncrease()
    {
      // Sends the new absolute rating, 1% above the current one: 1000 becomes 1010.
      _isUILocked = true;
      Client.Send(new Moder
                  {
                    OpCode = Moder.OperationCodes.Rating,
                    Amount = MainState.Fighter.Raiting * 1.01f
                  }, true);
    }

    public void OnRatingDecrease()
    {
      // 0.990099 is about 1/1.01, so one decrease undoes one increase: 1010 becomes about 1000.
      _isUILocked = true;
      Client.Send(new Moder
                  {
                    OpCode = Moder.OperationCodes.Rating,
                    Amount = MainState.Fighter.Raiting * 0.990099f
                  }, true);
    }

    public void OnConsole()
    {
      Console.SetVisibility(true);
    }

    public void OnTimeLineToggle(bool value)
    {
      SettingsState.TimeScale = value;
    }

    public void OnDebuInfoToggle(bool value)
    {
      SettingsState.ShowDebug = value;
    }
  }
}
