/*
 * Persistent helper object that runs two countdowns. A response countdown started by StartTimer
 * fires OneSecondEvent after one second and TimerEvent once Timeout has passed, unless StopTimer
 * ends it first. A ping loop fires PingEvent whenever PingInterval passes without UpdateSeenTime
 * being called.
 */
using System;
using System.Collections;
using UnityEngine;

namespace Networking
{
    public class WebSocketTimer : MonoBehaviour
    {
        public event Action TimerEvent;
        public event Action OneSecondEvent;
        public event Action PingEvent;

        public float Timeout = 5f;
        public float PingInterval = 30f;

        private float _lastSeen;

        private void Awake()
        {
            DontDestroyOnLoad(this.gameObject);
        }

        private void Start()
        {
            StartCoroutine("PingTimer");
        }

        public void StartTimer()
        {
            // Started by name so StopTimer can stop it by name; calling it again while one runs
            // starts a second countdown.
            StartCoroutine("ResponseTimer");
        }

        public void StopTimer()
        {
            StopCoroutine("ResponseTimer");
        }

        private IEnumerator ResponseTimer()
        {
            yield return new WaitForSeconds(1f);
            OneSecondEvent.SafeInvoke();
            // With Timeout 10 this waits 1 then 9 seconds, 10 in all; with Timeout at or below 1
            // TimerEvent follows OneSecondEvent right away. These waits use scaled game time.
            if (Timeout > 1f)
                yield return new WaitForSeconds(Timeout - 1f);
            TimerEvent.SafeInvoke();
        }

        public void UpdateSeenTime()
        {
            _lastSeen = Time.realtimeSinceStartup;
        }

        private IEnumerator PingTimer()
        {
            while (true)
            {
                yield return new WaitForSecondsRealtime(GetWaitTime());
                // Rechecks after waking: with PingInterval 15, last seen 100 and now 110, it
                // sleeps 5 seconds, and if a message at 112 refreshed the time, the remaining 12
                // seconds are waited instead of pinging.
                if (GetWaitTime() <= 0)
                {
                    UpdateSeenTime();
                    PingEvent.SafeInvoke();
                }
            }
        }

        private float GetWaitTime()
        {
            return _lastSeen + PingInterval - Time.realtimeSinceStartup;
        }
    }
}
