/*
 * Blinks in a badge when the current mode has a high score and reports a new record; otherwise the
 * badge stays invisible.
 */
using System.Collections;
using com.evnetec.smartturns.mode;
using UnityEngine;

namespace com.evnetec.smartturns.Assets.Scripts.UI.Component
{
	public class NewRecordBadge : MonoBehaviour
	{
		public CanvasGroup CanvasGroup;
		public float Delay;

		void Start()
		{
			CanvasGroup.alpha = 0;
			var mode = core.Game.Instance.Mode as IGameModeWithHighScore;

			if (mode == null || !mode.IsNewRecord) return;
			StartCoroutine( Show() );
		}

		IEnumerator Show()
		{
			yield return new WaitForSeconds(Delay);
			// After waiting Delay seconds, alpha goes 1, 0, 1, 0, 1 in 0.2 second steps, so the
			// badge blinks twice and ends up visible.
			CanvasGroup.alpha = 1;
			yield return new WaitForSeconds(0.2f);
			CanvasGroup.alpha = 0;
			yield return new WaitForSeconds(0.2f);
			CanvasGroup.alpha = 1;
			yield return new WaitForSeconds(0.2f);
			CanvasGroup.alpha = 0;
			yield return new WaitForSeconds(0.2f);
			CanvasGroup.alpha = 1;
		}
	}
}
