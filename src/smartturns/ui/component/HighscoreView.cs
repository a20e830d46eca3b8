/*
 * Shows the current mode's high score with group separators, so 12345 shows as 12,345. The view
 * deactivates itself when the mode has no high score or the score is zero or less.
 */
using UnityEngine;
using UnityEngine.UI;
using com.evnetec.smartturns.mode;

namespace com.evnetec.smartturns.ui.component
{
	public class HighscoreView : MonoBehaviour
	{
		[SerializeField] protected Text ValueLabel;

		void Awake()
		{
			var mode = core.Game.Instance.Mode as IGameModeWithHighScore;
			if (mode == null) {
				gameObject.SetActive(false);
				return;
			}
			
			var highScore = mode.HighScore;
			if (highScore <= 0) {
				gameObject.SetActive(false);
			}
			ValueLabel.text = highScore.ToString("##,##0");
		}
	}
}
