/*
 * Runs a list of loader commands in order and shows their combined progress on a bar. Each
 * command's weight is its share of the total, and its progress reports move an animated target.
 * The bar value is advanced each frame by ProgressAnimation, and OnCompleated fires once the
 * animation has had time to reach the end.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using ValbeLia.UI.Login;
using ValbeLia.UI;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

namespace ValbeLia.Loading
{
    public class Loader : MonoBehaviour
    {
        public ProgressBar ProgressFill;
        public Text LoadingText;
        public bool IsAutoStart;

        public List<LoaderCommandBase> Commands;

        public float Progress
        {
            get { return ProgressFill.Value; }
            set { ProgressFill.Value = value; }
        }

        [SerializeField]
        public UnityEvent OnCompleated;

        private float _totalWeight;
        private float _loadedWeight;

        /// <summary>
        /// Starts with an empty handler so Update can call it without a null check; AnimateProgress
        /// is attached only while Load runs.
        /// </summary>
        private event UnityAction OnUpdate = () => { };
        private ProgressAnimation _progressAnimation;

        [Range(0.1f, 2)]
        public float FillVelocity = 1f;

        private void Awake()
        {
            _progressAnimation = new ProgressAnimation(FillVelocity);
        }

        private void Start()
        {
            if (IsAutoStart)
            {
                StartCoroutine(Load());
            }
        }

        private void Update()
        {
            OnUpdate();
        }

        public IEnumerator Load()
        {
            // With no commands the bar is set full and the coroutine returns without invoking
            // OnCompleated.
            if (Commands.Count == 0)
            {
                Progress = 1;
                yield break;
            }
            Progress = 0;
            OnUpdate += AnimateProgress;

            _totalWeight = 0;
            foreach (LoaderCommandBase command in Commands)
            {
                _totalWeight += command.CommandWeight;
            }

            if (_totalWeight <= 0)
                Debug.LogError("CommandWight must be more > 0.");

            foreach (LoaderCommandBase loadCommand in Commands)
            {
                LoadingState.LoadingText.text  = "Загрузка...";
                Debug.Log("Loader: Execute " + loadCommand.name);
                loadCommand.ProgressUpdateEvent += OnProgressUpdate;
                // Nesting the command's coroutine makes this step wait until the command finishes.
                yield return loadCommand.Execute();
                loadCommand.ProgressUpdateEvent -= OnProgressUpdate;
                _loadedWeight += loadCommand.CommandWeight;
                // Points the target at the finished weight alone, since _loadedWeight now includes
                // this command.
                OnProgressUpdate(0);
            }

            // Waits long enough for the animation to reach 1 before reporting completion.
            yield return new WaitForSeconds(_progressAnimation.TimeToEnd());
            OnUpdate -= AnimateProgress;
            OnCompleated.Invoke();
        }

        private void OnProgressUpdate(float newProgressValue)
        {
            if (_progressAnimation != null)
            {
                // Weights 10 and 30 give a total of 40; if the second command reports 15, the
                // target becomes (10 + 15) / 40 = 0.625.
                _progressAnimation.SetMax((_loadedWeight + newProgressValue) / _totalWeight);
            }
        }

        private void AnimateProgress()
        {
            Progress = _progressAnimation.OnUpdate();
        }

        #region Classes

        /// <summary>
        /// Plays the displayed value forward at a fixed speed toward a target that only moves when
        /// SetMax is called. _elapsed keeps growing past the target while the returned value stays
        /// at it.
        /// </summary>
        private class ProgressAnimation
        {
            AnimationCurve _progressCurve = new AnimationCurve(new Keyframe(0, 0), new Keyframe(1, 1));
            float _elapsed;
            float _localMax = float.MinValue;
            float _velocity = 1.0f;

            public ProgressAnimation(float velocity)
            {
                _velocity = velocity;
                Reset();
            }

            public void Reset()
            {
                _elapsed = 0;
                _localMax = 0;
            }

            public void SetMax(float localMaximum)
            {
                // Pulls back an elapsed value that ran past the old target so the bar continues
                // from where it stopped: old target 0.25 and elapsed 0.4 become 0.25, then rise
                // toward the new target.
                if (_elapsed > _localMax)
                {
                    _elapsed = _localMax;
                }
                _localMax = localMaximum;
            }

            public float OnUpdate()
            {
                _elapsed += Time.deltaTime * _velocity;
                return _progressCurve.Evaluate(Mathf.Min(_elapsed, _localMax));
            }

            public float TimeToEnd()
            {
                // With elapsed 0.6 and velocity 1 this is 0.4 seconds; it is 0 once elapsed
                // reaches 1.
                return Mathf.Max(0, (1 - _elapsed) / _velocity);
            }
        }

        #endregion
    }
}
