/*
 * Shows a blurred message popup that fades in on Show and, when CloseTimer is positive, closes
 * itself after that many seconds through the same OnOkButton path as a manual press.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using System;

using UnityEngine.UI;

namespace ValbeLia.UI.Inventory
{
	public class CustomInfoWindow : BluredWindow, IEndDragHandler, IDragHandler
	{
		public Action OnOk;

		public CustomMultilineText MessageText;
		public float CloseTimer;

		public void Show()
		{
			gameObject.SetActive(true);			
			StartCoroutine(ShowSlowly());
			if (CloseTimer > 0)
			{
				Invoke("OnOkButton", CloseTimer);
			}
		}

		public void OnOkButton()
		{
			AudioManager.Play(AudioManager.SoundType.Click);

			// Stops the fade-in and any pending auto-close, so a manual press is not followed by a
			// second automatic one.
			StopAllCoroutines();
			if (IsInvoking("OnOkButton"))
			{
				CancelInvoke("OnOkButton");
			}
			OnOk.SafeInvoke();
			StartCoroutine(HideSlowly(() => { gameObject.SetActive(false); }));
		}

		public void OnEndDrag(PointerEventData eventData)
		{
			
		}

		public void OnDrag(PointerEventData eventData)
		{

		}
	}
}
