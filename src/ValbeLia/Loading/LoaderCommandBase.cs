/*
 * Base for loader steps stored as assets: each has a weight and a coroutine Execute, and setting
 * Progress reports the new value to Loader through ProgressUpdateEvent.
 */
using System;
using System.Collections;
using ValbeLia.UI.Login;
using UnityEngine;

namespace ValbeLia.Loading
{
    public abstract class LoaderCommandBase : ScriptableObject
    {
        public float CommandWeight = 10;
        public event Action<float> ProgressUpdateEvent;
        private float _progress;

        public float Progress
        {
            get { return _progress; }
            protected set
            {
                _progress = value;
                ProgressUpdateEvent.SafeInvoke(_progress);
            }
        }

        protected virtual void OnEnable()
        {
            // Progress is reset only when the asset is enabled, not between runs of Execute.
            _progress = 0;
        }

        public abstract IEnumerator Execute();
    }
}
