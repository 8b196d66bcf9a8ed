/*
 * Reward popup shown by PromoCodeState after an accepted code: it displays the amount, fades in
 * with a chest sound, and on close fades out and follows the OnClose link on its grandparent's
 * Linker.
 */
using static Networking.Connection;
using static Networking.Message;
using UnityEngine;
using UnityEngine.UI;

namespace ValbeLia.UI
{
    public class PromoCodeReward : BluredWindow
    {
        [SerializeField]
        private Text _rewardText;

        private void Start()
        {
            HideForm();
        }

        public void ShowReward(int rewardAmount)
        {
            _rewardText.text = rewardAmount.ToString();

            StartCoroutine(ShowSlowly(() => AudioManager.Play(AudioManager.SoundType.OpenChest)));
        }

        public void OnClose()
        {
            AudioManager.Play(AudioManager.SoundType.CloseSmall);

            StartCoroutine(HideSlowly(() => transform.parent.parent.GetComponent<Linker>().ActivateLink("OnClose")));
        }
    }
}
