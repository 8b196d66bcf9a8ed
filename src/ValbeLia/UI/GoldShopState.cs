/*
 * Runs a swipeable gold shop that trades crystals for gold heaps, with the same marker fades and
 * swipe handling as the crystal shop. A purchase is applied to the local funds at once and then
 * sent to the server. A failed response reverses the exact gold and crystal change for that heap
 * type. Each tab's price and gold amount come from Shared.GoldShop.Goods through the inspector
 * list, indexed by _activeGoodId.
 */
using System.Collections;
using System.Collections.Generic;
using static Networking.Connection;
using static Networking.Message;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace ValbeLia.UI
{
  public class GoldShopState : BluredWindow, IEndDragHandler, IDragHandler
  {
    /// <summary>
    /// One tab's inspector data. The list order must match the marker children.
    /// </summary>
    [System.Serializable]
    public class GoodInfo
    {
      public Shared.GoldShop.HeapType Type;
      public Sprite Image;
      public Sprite CostBackground;
      public string HeapName;
      public Shared.GoldShop GoodValue
      {
        get
        {
          return Shared.GoldShop.Goods[Type];
        }
      }
    }

    private static float _MarkerNeighborAlpha = 0.15f;

    private int _activeGoodId;

    [SerializeField]
    private Text _headerText;
    [SerializeField]
    private Button _costButton;
    [SerializeField]
    private Text _coutText;
    [SerializeField]
    private Image _countBackground;
    [SerializeField]
    private Image _heapImage;
    [SerializeField]
    private RectTransform   _swipeArea;
    [SerializeField]
    private RectTransform _markerPanel;
    [SerializeField]
    private List<GoodInfo> _goods;

    private void Start()
    {
      AudioManager.Play(AudioManager.SoundType.Click);
      StartCoroutine(ShowSlowly());
      foreach (Transform marker in _markerPanel)
      {
        marker.GetChild(1).GetComponent<Graphic>().canvasRenderer.SetAlpha(0);
        marker.GetChild(1).gameObject.SetActive(true);
      }
      StartCoroutine(SelectShopTab(0, 0));
    }

    private void OnEnable()
    {
      // Subscribed only while enabled, so responses that arrive while the window is disabled are
      // not handled here.
      Client.EventSystem.GoldShopIvent += OnGoldShopMessage;
    }

    private void OnDisable()
    {
      Client.EventSystem.GoldShopIvent -= OnGoldShopMessage;
    }

    /// <summary>
    /// On a failed Buy, the change made by OnBuyButton is undone. For a heap of 1000 gold costing
    /// 10 crystals, this calls AddFunds(-1000, 10). Heap types missing from Goods are only logged.
    /// </summary>
    private void OnGoldShopMessage(GoldShopMsg message)
    {
      if (message.OpCode == GoldShopMsg.OperationCodes.Response)
      {
        if (!message.Success)
        {
          Shared.GoldShop good;
          if (Shared.GoldShop.Goods.TryGetValue(message.HeapType, out good))
          {
            MainState.Instance.AddFunds(-good.Gold, good.Cost);
          }
          Debug.Log("Failed bought gold Heap type: " + message.HeapType);
        }
        else
          Debug.Log("Successfully bought gold Heap type: " + message.HeapType);
      }
    }

    public void OnClose()
    {
      AudioManager.Play(AudioManager.SoundType.CloseSmall);
      StopAllCoroutines();
      StartCoroutine(HideSlowly(() => transform.parent.GetComponent<Linker>().ActivateLink("OnClose", false)));
    }

    /// <summary>
    /// Checks crystals locally first. A shortfall opens the buy-resources prompt for the missing
    /// amount and sends nothing: cost 10 with 7 owned asks for 3.
    /// </summary>
    public void OnBuyButton()
    {
      AudioManager.Play(AudioManager.SoundType.Click);
      var good = _goods[_activeGoodId].GoodValue;
      if (MainState.Instance.GetCristals() < good.Cost)
      {
        BuyResourcesMessage.Show(BuyResourcesMessage.CurrencyType.Cristalls, good.Cost - MainState.Instance.GetCristals());
        return;
      }
      // Funds change before the server confirms, and the window closes without waiting for the
      // response.
      MainState.Instance.AddFunds(good.Gold, -good.Cost);
      Client.Send(new GoldShopMsg
      {
        OpCode = GoldShopMsg.OperationCodes.Buy,
        HeapType = _goods[_activeGoodId].Type
      }, false);
      OnClose();
    }

    private void UpdateUI()
    {
      GoodInfo gi = _goods[_activeGoodId];
      _headerText.text = gi.HeapName;
      _heapImage.sprite = gi.Image;
      _coutText.text = gi.GoodValue.Gold.ToString();
      _countBackground.sprite = gi.CostBackground;
      // The button label reads "Buy" and the price is the crystal cost.
      UpdateCostButton("Купить", gi.GoodValue.Cost);
    }

    /// <summary>
    /// Unlike the crystal shop, the price goes into the second Text, as a plain integer with no
    /// suffix.
    /// </summary>
    private void UpdateCostButton(string actionText, int cost)
    {
      var txts = _costButton.GetComponentsInChildren<Text>();
      txts[0].text = actionText;
      txts[1].text = cost.ToString();
    }

    /// <summary>
    /// Old highlights fade toward 0, the new tab's toward 1 and its neighbours toward 0.15, over
    /// four times switchDelay. UpdateUI runs after switchDelay.
    /// </summary>
    private IEnumerator SelectShopTab(int newTabIndex, float switchDelay)
    {
      var fadeTime = switchDelay * 4;

      int total = _markerPanel.childCount;
      int id = _activeGoodId;
      _markerPanel.GetChild(id).GetChild(1).GetComponent<Graphic>().CrossFadeAlpha(0, fadeTime, false);
      if (id < total - 1)
        _markerPanel.GetChild(id + 1).GetChild(1).GetComponent<Graphic>().CrossFadeAlpha(0, fadeTime, false);
      if (id > 0)
        _markerPanel.GetChild(id - 1).GetChild(1).GetComponent<Graphic>().CrossFadeAlpha(0, fadeTime, false);

      // The index is updated before the wait, so a further swipe steps from the new tab.
      id = _activeGoodId = newTabIndex;

      _markerPanel.GetChild(id).GetChild(1).GetComponent<Graphic>().CrossFadeAlpha(1, fadeTime, false);
      if (id < total - 1)
        _markerPanel.GetChild(id + 1).GetChild(1).GetComponent<Graphic>().CrossFadeAlpha(_MarkerNeighborAlpha, fadeTime, false);
      if (id > 0)
        _markerPanel.GetChild(id - 1).GetChild(1).GetComponent<Graphic>().CrossFadeAlpha(_MarkerNeighborAlpha, fadeTime, false);
      yield return new WaitForSeconds(switchDelay);
      Debug.Log("Activate GoldShop tab: " + id);
      UpdateUI();
    }

    Vector2 _swipeDir;
    const int MinSwipe = 50;
    /// <summary>
    /// Only drags whose press position falls inside _swipeArea add to the total.
    /// </summary>
    void IDragHandler.OnDrag(PointerEventData eventData)
    {
      Vector2 pressPoint = Vector2.zero;
      RectTransformUtility.ScreenPointToLocalPointInRectangle(_swipeArea, eventData.pressPosition, eventData.pressEventCamera, out pressPoint);
      if (_swipeArea.rect.Contains(pressPoint))
        _swipeDir += eventData.delta;
      else
        Debug.Log(_swipeArea.rect+" "+pressPoint);
    }

    void IEndDragHandler.OnEndDrag(PointerEventData eventData)
    {
      _swipeDir += eventData.delta;
      // The cast comes before the division, so the result truncates toward zero. A travel of -60
      // gives -1 and the next tab; 49 gives 0 and no change.
      int diff = (int)_swipeDir.x/MinSwipe;
      if (diff < 0)
        NextTab();
      else if (diff > 0)
        PrevTab();
      _swipeDir = Vector2.zero;
    }

    /// <summary>
    /// Moves right only when a further marker exists.
    /// </summary>
    private void NextTab()
    {
      int tabCount = _markerPanel.childCount;
      if (_activeGoodId < tabCount - 1)
      {
        AudioManager.Play(AudioManager.SoundType.Flipping);
        StartCoroutine(SelectShopTab(_activeGoodId + 1, ButtonDelay));
      }
    }

    /// <summary>
    /// Moves left only when the active tab is not the first.
    /// </summary>
    private void PrevTab()
    {
      int tabCount = _markerPanel.childCount;
      if (_activeGoodId > 0)
      {
        AudioManager.Play(AudioManager.SoundType.Flipping);
        StartCoroutine(SelectShopTab(_activeGoodId - 1, ButtonDelay));
      }
    }
  }
}
