/*
 * Runs a swipeable crystal shop window that shows one good at a time and sells it through
 * PurchaseManager, then has the server verify the store purchase. A finished store purchase is
 * first written to PlayerPrefs (transaction id, product id, receipt), and then a character request
 * is sent. Once the character Set message arrives, the stored purchase is sent as a
 * CristallShopMsg request. The server's response shows an error or logs success, and deletes the
 * stored purchase when its id matches. While a purchase is still stored, opening the window or
 * pressing buy resends it and closes the window instead of selling.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using static Networking.Connection;
using static Networking.Message;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.Purchasing;
using UnityEngine.UI;

namespace ValbeLia.UI
{
    /// <summary>
    /// ShowSlowly, HideSlowly and ButtonDelay are used here unqualified and come from BluredWindow.
    /// Unity's event system calls the drag handlers because of the two interfaces.
    /// </summary>
    public class CristallShopState : BluredWindow, IEndDragHandler, IDragHandler
    {
        /// <summary>
        /// Inspector data for one tab. Its position in _goods must match its marker's child index,
        /// since _activeGoodId addresses both.
        /// </summary>
        [Serializable]
        public class GoodInfo
        {
            public Shared.CristallShop.HeapType Type;
            public Sprite Image;
            public Sprite CostBackground;
            public string HeapName;
            /// <summary>
            /// Reads the shared crystal count and prices for Type on every access rather than
            /// storing them.
            /// </summary>
            public Shared.CristallShop GoodValue
            {
                get
                {
                    return Shared.CristallShop.Goods[Type];
                }
            }
        }

        /// <summary>
        /// PlayerPrefs keys under which a store purchase waits for the server's answer. Only the
        /// transaction id key decides whether a purchase counts as pending.
        /// </summary>
        private const string _TransactionIDKey = "transactionID";
        private const string _ProductIdKey = "productId";
        private const string _ReceiptKey = "receipt";

        /// <summary>
        /// Target alpha for the highlights of the markers directly left and right of the active
        /// one.
        /// </summary>
        private static float _MarkerNeighborAlpha = 0.15f;

        /// <summary>
        /// Maps stored product ids back to heap types when a pending purchase is resent. The empty
        /// key turns a missing saved product id into None.
        /// </summary>
        private static Dictionary<string, Shared.CristallShop.HeapType> productId2HeapType =
                                    new Dictionary<string, Shared.CristallShop.HeapType>()
        {
            {"", Shared.CristallShop.HeapType.None},
            {"crystal1", Shared.CristallShop.HeapType.Tiny},
            {"crystal2", Shared.CristallShop.HeapType.Small},
            {"crystal3", Shared.CristallShop.HeapType.Medium},
            {"crystal4", Shared.CristallShop.HeapType.Big},
            {"crystal5", Shared.CristallShop.HeapType.Huge}
        };
        /// <summary>
        /// When this box is set, a verification response runs its OK callback and then destroys its
        /// object.
        /// </summary>
        private static MessageBox _LastWaitMessageBox = null;

        /// <summary>
        /// Index of the shown good, used for _goods and for the children of _markerPanel alike.
        /// </summary>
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
        /// <summary>
        /// Drags count only when their press position lies inside this rect.
        /// </summary>
        [SerializeField]
        private RectTransform _swipeArea;
        /// <summary>
        /// Each child is one tab marker whose child at index 1 is the highlight graphic that gets
        /// faded.
        /// </summary>
        [SerializeField]
        private RectTransform _markerPanel;
        [SerializeField]
        private List<GoodInfo> _goods;

        private void Start()
        {
            // A pending purchase is resent before anything is shown and the window closes, so no
            // new sale starts on top of an unverified one.
            if (CheckUncompletedTransaction())
            {
                OnClose();
                return;
            }
            AudioManager.Play(AudioManager.SoundType.Click);
            StartCoroutine(ShowSlowly());
            // Each highlight is made invisible through its canvas renderer before being activated,
            // so later CrossFadeAlpha calls start from 0.
            foreach (Transform marker in _markerPanel)
            {
                marker.GetChild(1).GetComponent<Graphic>().canvasRenderer.SetAlpha(0);
                marker.GetChild(1).gameObject.SetActive(true);
            }
            // A zero delay gives a zero fade time, so tab 0 appears at once. _activeGoodId is
            // still 0 here, so the old and new tab coincide.
            StartCoroutine(SelectShopTab(0, 0));
        }

        private void OnEnable()
        {
            // The handlers are static. Removing before adding keeps a single subscription however
            // often the window is enabled.
            Client.EventSystem.CristallShopIvent -= OnCristallShopMessage;
            Client.EventSystem.CristallShopIvent += OnCristallShopMessage;
            PurchaseManager.OnPurchaseConsumable -= OnPurchaseConsumable;
            PurchaseManager.OnPurchaseConsumable += OnPurchaseConsumable;
        }

        private void OnDisable()
        {
        }

        /// <summary>
        /// When a transaction id is saved, sends the stored purchase and returns true. Otherwise it
        /// sends nothing and returns false. A missing receipt falls back to "{}" and a missing
        /// product id to the empty key.
        /// </summary>
        public static bool CheckUncompletedTransaction()
        {
            string TransactionID = PlayerPrefs.GetString(_TransactionIDKey, string.Empty);
            if (string.IsNullOrEmpty(TransactionID))
                return false;

            // The stored product id must be one of productId2HeapType's keys for this lookup to
            // succeed.
            Shared.CristallShop.HeapType heapType = productId2HeapType[PlayerPrefs.GetString(_ProductIdKey, string.Empty)];
            SendTransactionRequest(heapType, TransactionID, PlayerPrefs.GetString(_ReceiptKey, "{}"));
            return true;
        }

        private static void SendTransactionRequest(Shared.CristallShop.HeapType heapType, string transactionID, string receipt)
        {
            // The request carries the store's transaction id and receipt plus the name of the
            // running platform.
            Client.Send(new CristallShopMsg
            {
                OpCode = CristallShopMsg.OperationCodes.Request,
                HeapType = heapType,
                TransactionID = transactionID,
                Receipt = receipt,
                Platform = Application.platform.ToString()
            }, false);
        }

        /// <summary>
        /// One-shot listener added by OnPurchaseConsumable. The first Set message triggers the
        /// resend and removes this listener. Other op codes leave it subscribed.
        /// </summary>
        private static void SendOnCharacter(Character message)
        {
            if (message.OpCode == Character.OperationCodes.Set)
            {
                CheckUncompletedTransaction();
                Client.EventSystem.CharacterEvent -= SendOnCharacter;
            }
        }

        /// <summary>
        /// Handles only Response messages. On failure the Receipt field carries the reason text,
        /// which is shown together with the transaction id. In every case the waiting box is closed
        /// and the stored purchase is cleared if the ids match.
        /// </summary>
        private static void OnCristallShopMessage(CristallShopMsg message)
        {
            if (message.OpCode == CristallShopMsg.OperationCodes.Response)
            {
                if (!message.Success)
                {
                    string reason = string.Empty;
                    if (!string.IsNullOrEmpty(message.Receipt))
                        reason = " Причина: " + message.Receipt;
                    MessageBox.Show("К сожалению не удалось подвердить платеж. Номер операции: " +
                        message.TransactionID + reason + " Обращайтесь в службу поддержки.");
                    Debug.Log("Failed bought cristall Heap type: " + message.HeapType + " ID:" + message.TransactionID);
                }
                else
                    Debug.Log("Successfully bought cristall Heap type: " + message.HeapType + " ID:" + message.TransactionID);
                if (_LastWaitMessageBox)
                {
                    _LastWaitMessageBox.OnButtonOk.SafeInvoke();
                    Destroy(_LastWaitMessageBox.gameObject);
                }
                ClearCache(message.TransactionID);
            }
        }

        /// <summary>
        /// Deletes the three stored keys only when the saved transaction id equals the response id.
        /// An answer for another transaction therefore leaves the pending one in place to be
        /// resent, and the mismatch is logged.
        /// </summary>
        private static void ClearCache(string responceID)
        {
            if (PlayerPrefs.HasKey(_TransactionIDKey))
            {
                if (PlayerPrefs.GetString(_TransactionIDKey, string.Empty) == responceID)
                {
                    PlayerPrefs.DeleteKey(_TransactionIDKey);
                    if (PlayerPrefs.HasKey(_ProductIdKey))
                        PlayerPrefs.DeleteKey(_ProductIdKey);
                    if (PlayerPrefs.HasKey(_ReceiptKey))
                        PlayerPrefs.DeleteKey(_ReceiptKey);
                }
                else
                {
                    Debug.Log("Can't delete last transaction info, responce ID not equal to: " + PlayerPrefs.GetString(_TransactionIDKey, string.Empty));
                }
            }
        }

        /// <summary>
        /// A pending purchase is resent instead of buying. Otherwise the active index goes to
        /// PurchaseManager and the window closes at once, leaving the result to
        /// OnPurchaseConsumable.
        /// </summary>
        public void OnBuyButton()
        {
            if (CheckUncompletedTransaction())
            {
                OnClose();
                return;
            }

            PurchaseManager.Instance.BuyConsumable(_activeGoodId);
            OnClose();
        }

        /// <summary>
        /// Called with a finished store purchase. It is persisted before anything is sent, so
        /// CheckUncompletedTransaction can resend it for as long as no matching response clears it.
        /// </summary>
        private static void OnPurchaseConsumable(PurchaseEventArgs args)
        {
            PlayerPrefs.SetString(_TransactionIDKey, args.purchasedProduct.transactionID);
            PlayerPrefs.SetString(_ProductIdKey, args.purchasedProduct.definition.id);

            string receipt = args.purchasedProduct.receipt;
            // Without a usable store receipt, a minimal JSON receipt is built from the id:
            // transaction abc gives {"TransactionID":"abc"}.
            if (!args.purchasedProduct.hasReceipt || string.IsNullOrEmpty(receipt))
            {
                receipt = "{\"TransactionID\":\"" + args.purchasedProduct.transactionID + "\"}";
            }
            PlayerPrefs.SetString(_ReceiptKey, receipt);

            Debug.LogWarning(string.Concat("++++ OnPurchaseConsumable ", args.purchasedProduct.definition.id,
                                 " Receipt: ", receipt,
                                 " TransactionID: ", args.purchasedProduct.transactionID));
            // Verification is sent from SendOnCharacter only after a character Set message
            // arrives, and this request asks the server for one.
            Client.EventSystem.CharacterEvent += SendOnCharacter;
            Client.Send(new Character { OpCode = Character.OperationCodes.Request }, false);
        }

        public void OnClose()
        {
            AudioManager.Play(AudioManager.SoundType.CloseSmall);
            // Stopping coroutines cancels a running tab switch or show animation before hiding.
            // When the hide finishes, the parent Linker's OnClose link is activated.
            StopAllCoroutines();
            StartCoroutine(HideSlowly(() => transform.parent.GetComponent<Linker>().ActivateLink("OnClose", false)));
        }

        private void UpdateUI()
        {
            GoodInfo gi = _goods[_activeGoodId];
            _headerText.text = gi.HeapName;
            _heapImage.sprite = gi.Image;
            _coutText.text = gi.GoodValue.Cristalls.ToString();
            _countBackground.sprite = gi.CostBackground;
            // iOS shows CostRubIOS and every other platform shows CostRubAndroid, both formatted
            // without decimals.
            if (Application.platform == RuntimePlatform.IPhonePlayer)
                UpdateCostButton("Цена", gi.GoodValue.CostRubIOS, "0");
            else
                UpdateCostButton("Цена", gi.GoodValue.CostRubAndroid, "0");
        }

        /// <summary>
        /// Puts the label in the first Text under the button and the price in the last one,
        /// followed by "p.". With format "0", a cost of 99 becomes "99p.".
        /// </summary>
        private void UpdateCostButton(string actionText, float cost, string presition = "0.00")
        {
            var txts = _costButton.GetComponentsInChildren<Text>();
            txts[0].text = actionText;
            txts[txts.Length - 1].text = cost.ToString(presition) + "p.";
        }

        /// <summary>
        /// Fades the current tab's highlight and its neighbours toward 0, then fades the new tab
        /// toward 1 and its neighbours toward 0.15, all over four times switchDelay. With 5 markers
        /// moving from 2 to 3, marker 1 ends at 0, marker 3 at 1, and markers 2 and 4 at 0.15.
        /// </summary>
        private IEnumerator SelectShopTab(int newTabIndex, float switchDelay)
        {
            var fadeTime = switchDelay * 4;

            int total = _markerPanel.childCount;
            int id = _activeGoodId;
            _markerPanel.GetChild(id).GetChild(1).GetComponent<Graphic>().CrossFadeAlpha(0, fadeTime, false);
            // These checks skip the neighbour that does not exist at either end of the marker row.
            if (id < total - 1)
                _markerPanel.GetChild(id + 1).GetChild(1).GetComponent<Graphic>().CrossFadeAlpha(0, fadeTime, false);
            if (id > 0)
                _markerPanel.GetChild(id - 1).GetChild(1).GetComponent<Graphic>().CrossFadeAlpha(0, fadeTime, false);

            // The index changes before the wait. A swipe during the delay therefore steps from the
            // new tab while the old good is still displayed.
            id = _activeGoodId = newTabIndex;

            _markerPanel.GetChild(id).GetChild(1).GetComponent<Graphic>().CrossFadeAlpha(1, fadeTime, false);
            if (id < total - 1)
                _markerPanel.GetChild(id + 1).GetChild(1).GetComponent<Graphic>().CrossFadeAlpha(_MarkerNeighborAlpha, fadeTime, false);
            if (id > 0)
                _markerPanel.GetChild(id - 1).GetChild(1).GetComponent<Graphic>().CrossFadeAlpha(_MarkerNeighborAlpha, fadeTime, false);
            // The shown good changes only after switchDelay, while the fades run four times
            // longer.
            yield return new WaitForSeconds(switchDelay);
            Debug.Log("Activate CristallShop tab: " + id);
            UpdateUI();
        }

        /// <summary>
        /// Drag movement summed since the drag began, reset at every drag end.
        /// </summary>
        Vector2 _swipeDir;
        const int MinSwipe = 50;
        /// <summary>
        /// Adds this frame's movement only if the press position, converted into _swipeArea's local
        /// space, lies inside the area.
        /// </summary>
        void IDragHandler.OnDrag(PointerEventData eventData)
        {
            Vector2 pressPoint = Vector2.zero;
            RectTransformUtility.ScreenPointToLocalPointInRectangle(_swipeArea, eventData.pressPosition, eventData.pressEventCamera, out pressPoint);
            if (_swipeArea.rect.Contains(pressPoint))
                _swipeDir += eventData.delta;
            else
                Debug.Log(_swipeArea.rect + " " + pressPoint);
        }

        /// <summary>
        /// Turns the total horizontal travel into at most one tab step. The cast happens before the
        /// integer division, so travel under 50 gives 0 and nothing changes. A travel of -120 gives
        /// -2 and opens the next tab; 75 gives 1 and opens the previous one.
        /// </summary>
        void IEndDragHandler.OnEndDrag(PointerEventData eventData)
        {
            _swipeDir += eventData.delta;
            int diff = (int)_swipeDir.x / MinSwipe;
            if (diff < 0)
                NextTab();
            else if (diff > 0)
                PrevTab();
            _swipeDir = Vector2.zero;
        }

        /// <summary>
        /// Steps right unless the last marker is active. The sound plays only when a step happens.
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
        /// Steps left unless the first tab is active.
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
