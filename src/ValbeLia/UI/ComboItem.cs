/*
 * Shows an ability's icon in a combo slot and can reveal it with an animation. ShowCreationEffect
 * loads the icon and picks a random soft-mask area. It then either sets the final state at once or
 * fades the alpha in over CreateTime. During the fade, Update runs a swappable delegate that
 * sweeps the mask cutoff from 1 to 0.
 */
using UnityEngine;
using UnityEngine.UI;
using CombatSystem;
using UnityEngine.UI.Extensions;

namespace ValbeLia.UI
{
	public class ComboItem : MonoBehaviour
	{
		public Image Background;
		public Image Icon;
		public RectTransform[] MaskPosList;
		/// <summary>
		/// Length in seconds of both the alpha fade and the cutoff sweep.
		/// </summary>
		public float CreateTime = 1f;

		private UISoftMask _UISoftMaskX2;
		private float _effectLength;
		private float _elapsedTime;
		private float _targetCutOff;
		private float _startCutOff;
        /// <summary>
        /// Per-frame action: a no-op normally, and UpdateEffect during the reveal.
        /// </summary>
        private System.Action _OnUpdate;

		void Awake ()
		{
			_UISoftMaskX2 = Icon.GetComponent<UISoftMask>();
            if (_OnUpdate == null) {
                _OnUpdate = () => {};
            }
		}
		//--------------------------------------------------------------------------------

		public void ShowCreationEffect (string abilityName, bool isAnimate = true)
		{
            var ability = Ability.AbilityNameToAbility[abilityName];
            var icon = Resources.Load<Sprite>("Icons/" + ability.Icon);
            if (icon) {
                Icon.sprite = icon;
            }
            else {
                Debug.LogWarning("Can't to load icon: Icons/" + ability.Icon);
                // A missing icon logs a warning and falls back to Icons/Missing.
                Icon.sprite = Resources.Load<Sprite>("Icons/Missing");
            }
            Icon.color = Color.white;

			if (isAnimate) {
				Icon.canvasRenderer.SetAlpha(0f);
				Icon.CrossFadeAlpha(1f, CreateTime, false);
				_startCutOff = 1f;
				_targetCutOff = 0f;
				_elapsedTime = 0f;
				_effectLength = CreateTime;
				_UISoftMaskX2.MaskArea = MaskPosList[UnityEngine.Random.Range(0, MaskPosList.Length)];
				_OnUpdate = UpdateEffect;
			}
			else {
				Icon.canvasRenderer.SetAlpha(1f);
				_UISoftMaskX2.MaskArea = MaskPosList[UnityEngine.Random.Range(0, MaskPosList.Length)];
				_UISoftMaskX2.CutOff = 0f;
			}
		}
		//--------------------------------------------------------------------------------
		
		void Update ()
		{
			_OnUpdate();
		}
		//--------------------------------------------------------------------------------

		void UpdateEffect ()
		{
			_elapsedTime += Time.deltaTime;
			// Progress is elapsed time over length, clamped by Lerp: with CreateTime 1, the cutoff
			// is 0.5 after 0.5 s.
			_UISoftMaskX2.CutOff = Mathf.Lerp(_startCutOff, _targetCutOff, _elapsedTime / _effectLength);
			// Once past the length, the delegate reverts to a no-op, so Update stops touching the
			// mask.
			if (_elapsedTime > _effectLength) {
				_OnUpdate = () => {};
			}
		}
		//--------------------------------------------------------------------------------
	}
}
