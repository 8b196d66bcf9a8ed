/*
 * Confirmation window for splitting a rune. Show writes the reward range as "min-max", activates
 * the window and fades it in. Each button plays a sound, stops the running fade, calls its
 * callback through SafeInvoke, then fades out and deactivates the window.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace ValbeLia.UI.Inventory
{
    public class RuneSplitConfirmation : BluredWindow, IEndDragHandler, IDragHandler
    {
        public System.Action OnConfirm;
        public System.Action OnCancel;

        public Text rewardText;

        public void Show(int minReward, int maxReward)
        {
            rewardText.text = minReward + "-" + maxReward;
            gameObject.SetActive(true);
            StartCoroutine(ShowSlowly());
        }

        public void OnCancelButton()
        {
            AudioManager.Play(AudioManager.SoundType.CloseSmall);
            // Stopping the fade-in first keeps it from running against the fade-out started below.
            StopAllCoroutines();
            OnCancel.SafeInvoke();
            StartCoroutine(HideSlowly(() => gameObject.SetActive(false)));
        }

        public void OnSplitButton()
        {
            AudioManager.Play(AudioManager.SoundType.Click);
            StopAllCoroutines();
            OnConfirm.SafeInvoke();
            StartCoroutine(HideSlowly(() => gameObject.SetActive(false)));
        }

        /// <summary>
        /// These empty drag handlers make a drag that starts on the window end here and do nothing,
        /// instead of going to a drag handler higher in the hierarchy.
        /// </summary>
        public void OnEndDrag(PointerEventData eventData)
        {
        }
    
        public void OnDrag(PointerEventData eventData)
        {
        }
    }
}
