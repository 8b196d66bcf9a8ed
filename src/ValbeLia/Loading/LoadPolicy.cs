/*
 * Loader step that asks for acceptance of the privacy policy once per device. An accepted answer
 * is stored in PlayerPrefs and later runs skip the dialog. On iOS and Android a native dialog with
 * a confirm button and a policy button is shown and polled every half second until confirmed;
 * choosing the policy opens its web page and the dialog is shown again. On other platforms the
 * step finishes at once.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.SceneManagement;

namespace ValbeLia.Loading
{
    [CreateAssetMenu(fileName = "LoadPolicy", menuName = "ValbeLia/Loader/LoadPolicy")]
    public class LoadPolicy : LoaderCommandBase
    {
        private const string _PolicyKey = "PrivatePolicy";

        private static string _TitleText = "Важная информация!";

        private static string _MessageText = "Нажимая кнопку \"Принять\", Вы соглашаетесь с Политикой конфиденциальности данной игры!";

        private static string _PolicyText = "Условия";

        private static string _ConfirmText = "Принять";

        private const string _UrlPolicy = "http://www.policy.example";

        /// <summary>
        /// Zero means not yet accepted; 1 is written once the user confirms.
        /// </summary>
        private int _isApproved;

        private bool _isDialogVisible;
        private bool _isDialogCompleted;

        public override IEnumerator Execute()
        {
            if (PlayerPrefs.HasKey(_PolicyKey))
            {
                _isApproved = PlayerPrefs.GetInt(_PolicyKey);
            }

            if (_isApproved == 0)
            {
                string titleText = _TitleText;
                string messageText = _MessageText;
                string confirmText = _ConfirmText;

                if (Application.platform == RuntimePlatform.IPhonePlayer)
                {
                    // Subscribed before the dialog is created so no answer is missed, and removed
                    // after the loop.
                    IOSDialog.onDialogPopupComplete += OnDialogComplete;
                    var nativeMessageBox = IOSDialog.Create(titleText, messageText, _PolicyText, confirmText);
                    _isDialogVisible = true;
                    WaitForSeconds wait = new WaitForSeconds(0.5f);

                    // OnDialogComplete clears _isDialogVisible when the dialog closes without
                    // acceptance; the loop then waits one more second and shows a new dialog.
                    while (!_isDialogCompleted)
                    {
                        if (_isDialogVisible == false)
                        {
                            yield return wait;
                            yield return wait;
                            nativeMessageBox = IOSDialog.Create(_TitleText, _MessageText, _PolicyText, _ConfirmText);
                            _isDialogVisible = true;
                        }
                        yield return wait;
                    }

                    IOSDialog.onDialogPopupComplete -= OnDialogComplete;
                }
                else if (Application.platform == RuntimePlatform.Android)
                {
                    AndroidDialog.onDialogPopupComplete += OnDialogComplete;
                    // The confirm and policy buttons are passed in the opposite order from iOS,
                    // which is why OnDialogComplete accepts YES here and NO there.
                    var dialog = AndroidDialog.Create(titleText, messageText, confirmText, _PolicyText);

                    _isDialogVisible = true;
                    WaitForSeconds wait = new WaitForSeconds(0.5f);

                    while (!_isDialogCompleted)
                    {
                        if (_isDialogVisible == false)
                        {
                            yield return wait;
                            yield return wait;
                            dialog = AndroidDialog.Create(_TitleText, _MessageText, _ConfirmText, _PolicyText);
                            _isDialogVisible = true;
                        }
                        yield return wait;
                    }

                    AndroidDialog.onDialogPopupComplete -= OnDialogComplete;
                }
            }
        }

        private void OnDialogComplete(MessageState state)
        {
            _isDialogVisible = false;
            // Both branches mean the confirm button was pressed, given the different button order
            // per platform.
            if (state == MessageState.YES && Application.platform == RuntimePlatform.Android ||
                state == MessageState.NO && Application.platform == RuntimePlatform.IPhonePlayer)
            {
                _isApproved = 1;
                PlayerPrefs.SetInt(_PolicyKey, _isApproved);
                _isDialogCompleted = true;
            }
            else
            {
                // Any other answer opens the policy page; the polling loop then shows the dialog
                // again.
                Application.OpenURL(_UrlPolicy);
            }
        }
    }
}
