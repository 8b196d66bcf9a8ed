/*
 * Shows the speed control only when the TimeScale setting is on, and applies a slider's value as
 * Unity's global time scale.
 */
using UnityEngine;
using UnityEngine.UI;

namespace ValbeLia.UI.Combat
{
    public class TimeScale : MonoBehaviour
    {
        void OnEnable()
        {
            gameObject.SetActive(SettingsState.TimeScale);
        }

        public void OnTimeScale(UnityEngine.Object sender)
        {
            Time.timeScale = (sender as Slider).value;
        }
    }
}
