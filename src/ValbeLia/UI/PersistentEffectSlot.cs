/*
 * Shows one persistent effect icon for a fighter. The creation effect fades the image in and
 * sweeps a soft-mask cutoff from 1 to 0 over CreateTime, using a randomly chosen mask-area child.
 * Remove fades the icon out and destroys it after RemoveTime. ShowTolltip places a tooltip with
 * the effect's text for OwnerFighter on the left or right of the canvas. Update calls _OnUpdate,
 * which is an empty action except while the sweep runs.
 */
using UnityEngine;
using UnityEngine.UI;
using CombatSystem;
using UnityEngine.UI.Extensions;

namespace ValbeLia.UI
{
    public class PersistentEffectSlot : MonoBehaviour
    {
        public Image EffectImage;
        public PersistentEffect Effect;
        public float CreateTime = 0.5f;
        public float RemoveTime = 0.5f;

        public Encounter.Fighter OwnerFighter;
        private UISoftMaskX2 _UISoftMaskX2;
        private float _effectLength;
        private float _elapsedTime;

        private float _targetCutOff;
        private float _startCutOff;
        private System.Action _OnUpdate;

        void Awake()
        {
            _UISoftMaskX2 = EffectImage.GetComponent<UISoftMaskX2>();
            // The empty action keeps Update from calling null before any effect has started.
            if (_OnUpdate == null)
            {
                _OnUpdate = () =>
                {
                };
            }
        }

        public void ShowCreationEffect()
        {
            EffectImage.canvasRenderer.SetAlpha(0);
            EffectImage.CrossFadeAlpha(1, CreateTime, false);

            _startCutOff = 1;
            _targetCutOff = 0;
            _elapsedTime = 0;
            _effectLength = CreateTime;
            // Picks a random child of the mask's transform as the mask area, so the mask needs at
            // least one child.
            _UISoftMaskX2.MaskArea = _UISoftMaskX2.transform.GetChild(Random.Range(0, _UISoftMaskX2.transform.childCount)) as RectTransform;
            _OnUpdate = UpdateEffect;
        }

        public void Remove()
        {
            EffectImage.CrossFadeAlpha(0, RemoveTime, false);
            Destroy(gameObject, RemoveTime);
        }

        public void ShowTolltip()
        {
            Vector3 offsetPos = transform.TransformPoint(new Vector3(0, -20, 0));
            var canvasRT = EffectImage.canvas.transform as RectTransform;
            var localPosInCanvas = canvasRT.InverseTransformPoint(offsetPos);

            var textAnchor = TextAnchor.UpperCenter;

            // A slot on the left half of the canvas pins the tooltip at (-300, 259) in canvas
            // space; otherwise it goes at (300, 259). The offset point computed above only decides
            // which side.
            if (localPosInCanvas.x < 0)
            {
                offsetPos = canvasRT.TransformPoint(new Vector3(-300, 259, 0));
            }
            else
            {
                offsetPos = canvasRT.TransformPoint(new Vector3(300, 259, 0));
            }
            Tooltip.Show(offsetPos, Effect.GetTextForFighter(OwnerFighter), textAnchor);
        }

        void Update()
        {
            _OnUpdate();
        }

        void UpdateEffect()
        {
            _elapsedTime += Time.deltaTime;
            // For example, with CreateTime 0.5, after 0.25 s the cutoff is Lerp(1, 0, 0.5) = 0.5.
            // Lerp clamps, so frames past the end give 0.
            _UISoftMaskX2.CutOff = Mathf.Lerp(_startCutOff, _targetCutOff, _elapsedTime / _effectLength);
            // Once the effect's length has passed, the delegate returns to an empty action, which
            // ends the per-frame work.
            if (_elapsedTime > _effectLength)
            {
                _OnUpdate = () =>
                {
                };
            }
        }
    }
}
