/*
 * Shows the classic mode's health recharge countdown. It polls the recharger each frame, copies
 * the seconds remaining when they change, and fades the label out once the countdown reaches zero.
 */
using System.Collections;
using DG.Tweening;
using com.evnetec.infra.component;
using com.evnetec.smartturns.mode;
using UnityEngine;

namespace com.evnetec.smartturns.ui.component
{
	public class AutoHealthRechargerView : HealthRechargerView
	{
		void Start()
		{
			var mode = core.Game.Instance.Mode as ClassicMode;
			if (mode == null) {
				Debug.LogError("Trying to use health recharger view out of Classic Mode");
				return;
			}
			HealthRecharger = mode.HealthRecharger;
			if (TimeRemaining > 0) return;

			var color = Label.color;
			color.a = 0;
			Label.color = color;
		}


		protected override void Update()
		{
			if (HealthRecharger == null || TimeRemaining == HealthRecharger.SecondsRemaining) return;
			TimeRemaining = HealthRecharger.SecondsRemaining;
			if (TimeRemaining == 0) {
				StartCoroutine(Fadeout());
			}
		}

		IEnumerator Fadeout()
		{
			// Checking again after the wait skips the fade if a new countdown has started in the
			// meantime.
			yield return new WaitForSeconds(1.1f);
			if (TimeRemaining == 0) {
				Label.DOFade(0, 1f);
			}
		}
	}
}
