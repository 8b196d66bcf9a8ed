/*
 * Window listing the spheres received from a rune split. Show fills one Rewards row per amount
 * with the count and with the sprite of the matching SpheresState cell, hides any rows left over,
 * then fades in. OnOkButton plays a sound, stops the fade, calls OnConfirm and HideForm, then
 * fades out and deactivates.
 */
using System.Collections.Generic;
using Inventory;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace ValbeLia.UI.Inventory
{
    public class RuneSplitReward : BluredWindow, IEndDragHandler, IDragHandler
    {
        public System.Action OnConfirm;

        public List<RewarPair> Rewards;

        [System.Serializable]
        public class RewarPair
        {
            public GameObject GameObject;
            public Text CountText;
            public Image SphereImage;
        }

        [SerializeField] private SpheresState _spheres;

        public void Show(List<Spheres.SphereType> types, List<int> amounts)
        {
            var index = 0;

            // types and amounts are paired by index, so types needs at least as many entries as
            // amounts, and Rewards needs a row for each amount. For example, amounts {3, 5} with
            // four rows fills rows 0 and 1 and hides rows 2 and 3.
            foreach (var count in amounts)
            {
                Rewards[index].GameObject.SetActive(true);
                Rewards[index].CountText.text = count.ToString();
                var type = types[index];
                // The sprite is copied from the first SpheresState cell whose sphere type matches.
                Rewards[index].SphereImage.sprite = _spheres.CellLinks.Find(sc => sc.SphereType == type).Icon.sprite;
                index++;
            }

            for (; index < Rewards.Count; index++)
            {
                Rewards[index].GameObject.SetActive(false);
            }

            gameObject.SetActive(true);
            StartCoroutine(ShowSlowly());
        }

        public void OnOkButton()
        {
            AudioManager.Play(AudioManager.SoundType.Crack);
            StopAllCoroutines();
            OnConfirm.SafeInvoke();
            HideForm();
            StartCoroutine(HideSlowly(() => gameObject.SetActive(false)));
        }

        /// <summary>
        /// Empty handlers, so a drag that starts on this window ends here instead of reaching a
        /// parent drag handler.
        /// </summary>
        public void OnEndDrag(PointerEventData eventData)
        {
        }
    
        public void OnDrag(PointerEventData eventData)
        {
        }
    }
}
