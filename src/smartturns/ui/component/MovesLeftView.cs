/*
 * Fills a moves label from the current objective. A classic objective shows par and max moves
 * through a localized format, with the title "moves". A challenge objective shows its move count
 * with "move" or "moves" by number. Any other objective leaves both labels unchanged.
 */
using com.evnetec.infra.localization;
using com.evnetec.smartturns.mode;
using UnityEngine;
using UnityEngine.UI;

namespace com.evnetec.smartturns.ui.component
{
	public class MovesLeftView : MonoBehaviour
	{
		[SerializeField] protected Text ValueLabel;
		[SerializeField] protected Text TitleLabel;

		void Start()
		{
			var objective = core.Game.Instance.Mode.Objective;
			var classicObj = objective as ClassicObjective;
			if (classicObj != null) {
				ValueLabel.text = string.Format(Localization.Get("classic_moves_value"), classicObj.ParMoves, classicObj.MaxMoves);
				TitleLabel.text = Localization.Get("moves");
				return;
			}
			var challengeObj = objective as ChallengeObjective;
			if (challengeObj == null) return;
			var moves = challengeObj.Moves;
			ValueLabel.text = moves.ToString();
			TitleLabel.text = Localization.Get(moves == 1 ? "move" : "moves");
		}
	}
}
