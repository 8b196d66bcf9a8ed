/*
 * Spawns short-lived floating text. The first EffectText to wake becomes a hidden template.
 * RezEffectText clones that template under its parent at its local position, can tint the clone
 * with a gradient, and sets the text. Each clone destroys itself once it has existed longer than
 * LifeTime seconds. RezEffectText depends on the template having run Awake first.
 */
using UnityEngine;
using UnityEngine.UI;

namespace ValbeLia.UI.Combat
{
    public class EffectText : MonoBehaviour
    {
        /// <summary>
        /// Shared template: only the first instance to run Awake claims it, and it is deactivated,
        /// so it never runs Update or destroys itself.
        /// </summary>
        private static EffectText EffectEtalon;

        public Text        Text;
        public float       LifeTime     = 3f;
        private float      _timeExists  = 0f;

        private bool _isHided = false;
        public bool IsHided { get { return _isHided; } }

        void Awake()
        {
            _isHided = false;
            if (!EffectEtalon)
            {
                EffectEtalon = this;
                EffectEtalon.gameObject.SetActive(false);
            }
        }

        void Update()
        {
            _timeExists += Time.deltaTime;
            // _isHided stops HideText from being called again on the frames before the requested
            // destruction happens.
            if (_timeExists > LifeTime && !_isHided)
            {
                HideText();
            }
        }

        public void SetGradient(Gradient gradient)
        {
            var gradientComponent = this.Text.GetComponent<UGUI_FontGradient>();
            // Only the gradient's two ends, its colours at 0 and at 1, are used; any colour keys
            // in between have no effect.
            gradientComponent.SetColors(gradient.Evaluate(0f), gradient.Evaluate(1f));
        }

        public void HideText()
        {
            _isHided = true;
            Destroy(gameObject);
        }

        public static GameObject RezEffectText(string text, Gradient textGradient = null)
        {
            Debug.LogWarning("Show new effect text: " + text);
            var newEffectText     = Instantiate<EffectText>(EffectEtalon);
            // The clone copies the template's inactive state, so it must be activated. Its Awake
            // then leaves the template alone because one is already set.
            newEffectText.gameObject.SetActive(true);

            newEffectText.transform.SetParent(EffectEtalon.transform.parent);
            newEffectText.transform.localScale = Vector3.one;
            newEffectText.transform.localRotation = Quaternion.identity;
            newEffectText.transform.localPosition = EffectEtalon.transform.localPosition;
            (newEffectText.transform as RectTransform).sizeDelta = Vector2.zero;

            if (textGradient != null)
            {
                newEffectText.SetGradient(textGradient);
            }

            newEffectText.Text.text = text;

            return newEffectText.gameObject;
        }
    }
}
