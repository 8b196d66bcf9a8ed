/*
 * Shows a single reusable popup with an amount and a resource icon, and runs a confirm or cancel
 * callback when it closes. Every static Show call fills the shared Instance that Awake sets.
 * Show(Sprite, amount) sets the icon and text, resets OnConfirm to opening the crystal shop and
 * OnCancel to a no-op, then activates the children and fades in. Show(CurrencyType, amount) turns
 * on the matching icon from SpriteList, calls the Sprite overload with null so ResourceImage is
 * hidden, and then replaces the confirm action with that entry's link. Because Show resets both
 * callbacks, SetConfirmAction and SetCancelAction are chained after it.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using Debug = UnityEngine.Debug;
using UnityEngine.EventSystems;

namespace ValbeLia.UI
{
    public class BuyResourcesMessage : BluredWindow,
                                     IEndDragHandler, IDragHandler
    {
        /// <summary>
        /// Holds the last instance to run Awake. A static Show called before any Awake throws a
        /// null reference here.
        /// </summary>
        public static BuyResourcesMessage Instance;

        public enum CurrencyType
        {
            Cristalls,
            Gold,
        }
        /// <summary>
        /// Name is matched against CurrencyType.ToString(), for example "Gold". LinkName is the
        /// Linker link that confirm activates for that currency.
        /// </summary>
        [Serializable]
        public class ResourceSprite
        {
            public string Name;
            public Image Image;
            public string LinkName;
        }

        public Action  OnConfirm;
        public Action  OnCancel;
        public Text    AmountText;
        public Image   ResourceImage;

        public List<ResourceSprite> SpriteList;


        private void Awake()
        {
            Instance = this;
        }



        public void ShowCristallShop()
        {
            gameObject.GetComponent<Linker>().ActivateLink("ShowCristallShop", false);
        }
        public void ShowGoldShop()
        {
            gameObject.GetComponent<Linker>().ActivateLink("ShowGoldShop", false);
        }

        public static BuyResourcesMessage Show(CurrencyType currencyType, int amount)
        {
            string resName = currencyType.ToString();
            // If no entry matches, resSprite is null, the next line hides every icon and confirm
            // keeps the crystal shop default.
            var resSprite = Instance.SpriteList.Find( rs => rs.Name == resName);
            Instance.SpriteList.ForEach(rs => rs.Image.gameObject.SetActive(rs == resSprite));
            // The Sprite overload sets OnConfirm to ShowCristallShop, so the currency's own shop is
            // set after it.
            var message = Show((Sprite)null, amount);
            if (resSprite != null)
            {
                message.SetConfirmAction(() => {
                    Instance.GetComponent<Linker>().ActivateLink(resSprite.LinkName, false);
                });
            }
            return message;
        }
        public static BuyResourcesMessage Show(Sprite resourceSprite, int amount)
        {
            Instance.ResourceImage.enabled = true;
            // Uses Unity object truthiness, so a null or destroyed sprite hides the image instead
            // of leaving the previous one visible.
            if (resourceSprite)
                Instance.ResourceImage.sprite = resourceSprite;
            else
                Instance.ResourceImage.enabled = false;

            Instance.AmountText.text = amount.ToString();
            // Both callbacks are reset on every Show, so actions set for an earlier display don't
            // carry over.
            Instance.OnConfirm = Instance.ShowCristallShop;
            Instance.OnCancel = () => {};

            Instance.transform.SetChildActivity(true);
            Instance.StartCoroutine(Instance.ShowSlowly());
            return Instance;
        }

        public BuyResourcesMessage SetConfirmAction(Action action)
        {
            OnConfirm = action;
            return this;
        }

        public BuyResourcesMessage SetCancelAction(Action action)
        {
            OnCancel = action;
            return this;
        }

        public void OnCancelButton()
        {
            AudioManager.Play(AudioManager.SoundType.CloseSmall);
            // Stops a ShowSlowly that may still be running, so it doesn't conflict with the
            // fade-out.
            StopAllCoroutines();
            StartCoroutine(HideSlowly(() =>
            {
                // The cancel callback runs only after the fade-out finishes.
                transform.SetChildActivity(false);
                OnCancel.SafeInvoke();
            }));
        }

        public void OnConfirmButton()
        {
            StopAllCoroutines();
            // Unlike cancel, confirm hides the children at once and invokes its callback before
            // the fade starts.
            transform.SetChildActivity(false);
            OnConfirm.SafeInvoke();
            StartCoroutine(HideSlowly(() => { }));
        }

        #region IEndDragHandler, IDragHandler
        /// <summary>
        /// These handlers are empty, but implementing the interfaces means drags that start on this
        /// window are handled here and not by a handler higher in the hierarchy.
        /// </summary>
        public void OnEndDrag(PointerEventData eventData)
        {
        }

        public void OnDrag(PointerEventData eventData)
        {
        }
        #endregion
    }
}
