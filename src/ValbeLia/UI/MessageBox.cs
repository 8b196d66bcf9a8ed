/*
 * Shows message popups by cloning a template. The first MessageBox to run Awake becomes the hidden
 * template. Each Show call clones it under the same parent, sets the text and callbacks, and fades
 * the clone in, so several boxes can be open at once. The OK and cancel buttons play a sound, run
 * their callback right away, and destroy their own clone after the fade-out.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

namespace ValbeLia.UI
{
    public class MessageBox : BluredWindow
    {
        private static MessageBox _instance;

        public CustomMultilineText MessageText;

        public System.Action OnButtonOk;
        public System.Action OnButtonCancel;

        void Awake()
        {
            // A clone runs Awake when it is first activated. Since _instance is already set, it
            // returns here and keeps the active state Show gives it.
            if (_instance) return;
            _instance = this;
            // The template's children are activated and its root is deactivated. Clones therefore
            // start with every child active and the Image enabled, while the template itself stays
            // hidden.
            transform.SetChildActivity(true);
            gameObject.SetActive(false);
            GetComponent<Image>().enabled = true;
        }

        public static MessageBox Show(string message)
        {
            return Show(message, null);
        }

        public static MessageBox Show(string message, System.Action OnOkButton, System.Action OnCancelButton = null)
        {
            var messageBoxInstance = Instantiate(_instance);
            // Passing false keeps the template's local layout under the same parent.
            messageBoxInstance.transform.SetParent(_instance.transform.parent, false);
            messageBoxInstance.MessageText.text = message;
            // Show(message) passes null here, so that box has no OK action.
            messageBoxInstance.OnButtonOk = OnOkButton;
            messageBoxInstance.OnButtonCancel = OnCancelButton;

            messageBoxInstance.gameObject.SetActive(true);
            messageBoxInstance.HideForm();
            messageBoxInstance.StartCoroutine(messageBoxInstance.ShowSlowly());

            return messageBoxInstance;
        }

        public void ButtonOk()
        {
            AudioManager.Play(AudioManager.SoundType.Click);
            // The callback runs before the fade-out, while the box is still on screen.
            OnButtonOk.SafeInvoke();

            StartCoroutine(HideSlowly(() =>
            {
                Destroy(gameObject);
            }));
        }

        public void ButtonCancel()
        {
            AudioManager.Play(AudioManager.SoundType.CloseSmall);
            OnButtonCancel.SafeInvoke();
            // Cancel follows the same order as OK but plays the close sound.
            StartCoroutine(HideSlowly(() => Destroy(gameObject)));
        }
    }
}
