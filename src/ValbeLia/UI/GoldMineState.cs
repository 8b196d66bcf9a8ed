/*
 * Shows the gold mine's accumulated and maximum gold, asking the server for them each time its
 * UIState activates. Its upgrade and collect buttons send requests and also deactivate MenuState.
 */
using static Networking.Connection;
using static Networking.Message;
using UnityEngine;
using UnityEngine.UI;

namespace ValbeLia.UI
{
  public class GoldMineState : MonoBehaviour
  {
    public Text  InfoText;
    public UIState MenuState;

    private void Awake()
    {
      var state = GetComponent<UIState>();
      // Subscribed once in Awake, so the request is sent on every activation of this state.
      state.ActivateEvent += RequestMineInfo;
    }

    private void OnEnable()
    {
      Client.EventSystem.GoldMineEvent += OnGoldgMineEvent;
    }

    private void OnDisable()
    {
      Client.EventSystem.GoldMineEvent -= OnGoldgMineEvent;
    }

    private void RequestMineInfo()
    {
      // Placeholder shown until a Response message fills in the figures.
      InfoText.text = "...";
      Client.Send(new GoldMine
      {
        OpCode = GoldMine.OperationCodes.Request
      }, false);
    }
		
    public void OnUpgradeButton()
    {
      Client.Send(new GoldMine
      {
        OpCode = GoldMine.OperationCodes.Upgrade
      }, false);
      // The menu closes right after sending, without waiting for a response.
      MenuState.Activate(false);
    }

    public void OnTakeGoldButton()
    {
      Client.Send(new GoldMine
      {
        OpCode = GoldMine.OperationCodes.TakeGold
      }, false);
      MenuState.Activate(false);
    }

    private void OnGoldgMineEvent(GoldMine message)
    {
      if (message.OpCode == GoldMine.OperationCodes.Response)
      {
        InfoText.text = "Зоолота накоплено - " + message.Gold + "\nМаксимум - " + message.MaxGold;
      }
    }
  }
}
