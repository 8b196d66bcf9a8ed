/*
 * A purchase confirmation window whose product name, price and callbacks are static and set by
 * ConfigFactory, which must run before the window's Start writes its text. Either button plays a
 * click and invokes its stored callback. It then locks the window by disabling both buttons and
 * dropping both callbacks, so at most one callback fires. When HideSlowly finishes, the parent's
 * Linker activates the link OnOk or OnCancel.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

namespace ValbeLia.UI
{
    public class TransactionState : BluredWindow
    {
        private static int Price = 1000;
        private static string ProductName = "Some Product";

        public Button OkButton;
        public Button CancelButton;

        public Text ActionText;
        public Text PriceText;

        private static event Action OnCancelEvent;
        private static event Action OnOkEvent;

        public static void ConfigFactory(string productName, int price, Action onOk = null, Action onCancel = null)
        {
            ProductName = productName;
            Price = price;

            OnOkEvent = onOk;
            OnCancelEvent = onCancel;
        }

        private void Start()
        {
            ActionText.text = "купить " + ProductName;
            PriceText.text = "за " + Price;
            StartCoroutine(ShowSlowly());
        }

        #region Event Handlers

        public void OnCancelButton()
        {
            AudioManager.Play(AudioManager.SoundType.Click);
            OnCancelEvent.SafeInvoke();

            LockUI();

            StartCoroutine(HideSlowly(() =>
            {
                transform.parent.GetComponent<Linker>().ActivateLink("OnCancel");
            }));
        }

        public void OnOkButton()
        {
            AudioManager.Play(AudioManager.SoundType.Click);
            OnOkEvent.SafeInvoke();

            LockUI();

            StartCoroutine(HideSlowly(() =>
            {
                transform.parent.GetComponent<Linker>().ActivateLink("OnOk");
            }));
        }

        #endregion
        /// <summary>
        /// Because both events are cleared, a later window has no callbacks until ConfigFactory
        /// runs again.
        /// </summary>
        private void LockUI()
        {
            OkButton.interactable = false;
            CancelButton.interactable = false;

            OnOkEvent = null;
            OnCancelEvent = null;
        }
    }
}
