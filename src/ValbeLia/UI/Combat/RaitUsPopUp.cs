/*
 * Decides after a combat whether to ask the player for a store rating, and opens the native rating
 * dialog on Android or iOS. Show subscribes OnRaitUsCallBack before it creates the popup. When an
 * answer arrives, the callback unsubscribes from both platforms' events and stores a rated or
 * declined answer in PlayerPrefs, which stops the dialog from being offered again.
 */
using System;
using UnityEngine;

namespace ValbeLia.UI.Combat
{
    public class RaitUsPopUp
    {
        private const string _RaitUsKey = "RaitUs";
        private const int _ShowRaitUsEvery = 10;
        private const string _AndroidAppLink = "market://details?id=com.zenreno.ValbeLia";
        private const string _AppleId = "YOUR_APPLE_APP_ID";

        private const string _TitleText = "Понравилась игра?";
        private const string _MessageText = "Пожалуйста, оцените и поддержите нас!";
        private const string _RaitText = "Оценить игру";
        private const string _RemindText = "Позже";
        private const string _DeclinedText = "Нет, Спасибо!";

        public static void Show(int combatCount)
        {
            Debug.Log("Check if rait us will be visible.");
            // The dialog comes up once every ten combats, counting from zero: with
            // _ShowRaitUsEvery at 10, the counts 9, 19 and 29 pass. Any stored key blocks it
            // permanently.
            if (combatCount % _ShowRaitUsEvery == (_ShowRaitUsEvery - 1) && !PlayerPrefs.HasKey(_RaitUsKey))
            {
                Debug.Log("Show rait us dialog.");
                if (Application.platform == RuntimePlatform.Android)
                {
                    AndroidRateUsPopUp.onRateUSPopupComplete += OnRaitUsCallBack;
                    AndroidRateUsPopUp popUp = AndroidRateUsPopUp.Create(_TitleText, _MessageText, _RaitText, _RemindText, _DeclinedText);
                    popUp.appLink = _AndroidAppLink;
                    // Keeps the popup object alive across scene loads while it waits for an
                    // answer.
                    UnityEngine.Object.DontDestroyOnLoad(popUp);
                }
                else if (Application.platform == RuntimePlatform.IPhonePlayer)
                {
                    IOSRateUsPopUp.onRateUSPopupComplete += OnRaitUsCallBack;
                    IOSRateUsPopUp popUp = IOSRateUsPopUp.Create(_TitleText, _MessageText, _RaitText, _RemindText, _DeclinedText);
                    popUp.appleId = _AppleId;
                    UnityEngine.Object.DontDestroyOnLoad(popUp);
                }
            }
        }

        private static void OnRaitUsCallBack(MessageState state)
        {
            AndroidRateUsPopUp.onRateUSPopupComplete -= OnRaitUsCallBack;
            IOSRateUsPopUp.onRateUSPopupComplete -= OnRaitUsCallBack;

            // Any other answer, such as remind-later, stores nothing, so the dialog can come back
            // at the next tenth combat. The values 1 and 2 tell rated from declined, but Show only
            // checks that the key exists.
            if (state == MessageState.RATED)
            {
                PlayerPrefs.SetInt(_RaitUsKey, 1);
            }
            else if (state == MessageState.DECLINED)
            {
                PlayerPrefs.SetInt(_RaitUsKey, 2);
            }
        }
    }
}
