/*
 * Promo code entry window: it checks the typed code locally, sends a PromoCode Request, and on a
 * successful Response swaps itself for the reward popup. The OK button is disabled only when a
 * request goes out and re-enabled by a failed Response, so at most one request from this window
 * awaits an answer.
 */
using System;
using System.Collections;
using System.Linq;
using static Networking.Connection;
using static Networking.Message;
using UnityEngine;
using UnityEngine.UI;

namespace ValbeLia.UI
{
    public class PromoCodeState : BluredWindow
    {
        [SerializeField]
        private InputField _codeInputField;

        [SerializeField]
        private Text _codeErrorText;

        [SerializeField]
        private Button _okButton;

        [SerializeField]
        private PromoCodeReward _rewardScreen;

        void OnEnable()
        {
            Client.EventSystem.PromoCodeEvent += OnPromoCode;
        }

        void OnDisable()
        {
            Client.EventSystem.PromoCodeEvent -= OnPromoCode;
        }

        private void Start()
        {
            HideForm();

            StartCoroutine(ShowSlowly());
        }

        private void OnPromoCode(PromoCode message)
        {
            // Success needs both the flag and a nonzero reward; anything else is reported as an
            // invalid code.
            if (message.OpCode == PromoCode.OperationCodes.Response)
            {
                if (message.Success && message.Reward != 0)
                {
                    _codeErrorText.gameObject.SetActive(false);

                    // Stored as the string "True", the result of true.ToString().
                    PlayerPrefs.SetString("PromoCodeOwned", true.ToString());

                    StartCoroutine(ShowReward(message));
                }
                else
                {
                    _codeErrorText.gameObject.SetActive(true);
                    _codeErrorText.text = "Неверный код!";
                    _okButton.interactable = true;
                }
            }
        }

        /// <summary>
        /// Starts the hide fade, waits one frame, then activates the reward window and passes it
        /// the amount.
        /// </summary>
        private IEnumerator ShowReward(PromoCode message)
        {
            StartCoroutine(HideSlowly());

            yield return null;

            _rewardScreen.gameObject.SetActive(true);

            _rewardScreen.ShowReward(message.Reward);
        }

        public void OnCloseButton()
        {
            AudioManager.Play(AudioManager.SoundType.CloseSmall);

            StartCoroutine(HideSlowly(() => transform.parent.GetComponent<Linker>().ActivateLink("OnClose")));
        }

        /// <summary>
        /// Обработчик кнопки Ок.
        /// </summary>
        public void OnOkayButtonPress()
        {
            AudioManager.Play(AudioManager.SoundType.Click);

            var input = _codeInputField.text;

            // Codes must be 3 to 12 characters; e.g. "AB" or a 13-character code is rejected
            // without a request.
            if (input.Length < 3)
            {
                _codeErrorText.text = "Содержит менее 3 символов!";
                _codeErrorText.gameObject.SetActive(true);
            }
            else if (input.Length > 12)
            {
                _codeErrorText.text = "Содержит более 12 символов!";
                _codeErrorText.gameObject.SetActive(true);
            }
            else
            {
                // Filtering and comparing with the original detects any character other than
                // letters, digits, whitespace, '-', '_' or '"'; e.g. "AB#1" filters to "AB1" and
                // is rejected.
                var onlyAllowedCharaters =
                    new string(input.Where(c => c == '-' || c == '_' || c == '"' || char.IsLetterOrDigit(c) || char.IsWhiteSpace(c)).ToArray());
                if (onlyAllowedCharaters != input)
                {
                    _codeErrorText.text = "Содержит недопустимые символы!";
                    _codeErrorText.gameObject.SetActive(true);
                }
                else
                {
                    _okButton.interactable = false;

                    _codeErrorText.gameObject.SetActive(false);

                    Client.Send(new PromoCode()
                    {
                        OpCode = PromoCode.OperationCodes.Request,
                        Code = _codeInputField.text
                    });
                }
            }
        }
    }
}
