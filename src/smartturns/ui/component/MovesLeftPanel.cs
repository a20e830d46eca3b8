/*
 * Shows moves left during a level, with one panel per mode. Setup activates a panel only when the
 * given mode matches its type, and caches the objective once. LevelStart resets and draws the
 * panel, and PlayerTurn redraws it after each turn. Setup must run before the other calls, because
 * they read the cached objective.
 */
using com.evnetec.infra.localization;
using com.evnetec.smartturns.core;
using com.evnetec.smartturns.level;
using com.evnetec.smartturns.mode;
using UnityEngine;
using UnityEngine.UI;

namespace com.evnetec.smartturns.ui.component
{
	public abstract class MovesLeftPanel : MonoBehaviour
	{
		public Text MovesLabel;
		public Text TitleLabel;

		public abstract void Setup(IGameMode mode);
		public abstract void LevelStart();
		public abstract void PlayerTurn(LevelFlowState state);
	}

	public class ChallengeMovesLeftPanel : MovesLeftPanel
	{
		string _localizedStringSingular;
		string _localizedStringPlural;

		ChallengeObjective _objective;
		bool _initialized;

		public override void Setup(IGameMode mode)
		{
			var challengeMode = mode as ChallengeMode;
			if (challengeMode == null) {
				gameObject.SetActive(false);
				return;
			}
			gameObject.SetActive(true);
			
			if (_initialized) return;
			_initialized = true;
			_objective = challengeMode.Objective as ChallengeObjective;

			if (!string.IsNullOrEmpty(_localizedStringSingular)) return;
			_localizedStringSingular = Localization.Get("challenge_move_left");
			_localizedStringPlural = Localization.Get("challenge_moves_left");
		}
		
		public override void LevelStart()
		{
			PlayerTurn(LevelFlowState.Playing);
		}

		public override void PlayerTurn(LevelFlowState state)
		{
			var moves = _objective.Moves;
			MovesLabel.text = moves.ToString();
			// Exactly one move uses the singular string; zero and all larger counts use the
			// plural.
			TitleLabel.text = moves == 1 ? _localizedStringSingular : _localizedStringPlural;
		}
	}

	public class ClassicMovesLeftPanel : MovesLeftPanel
	{
		const string StringFormat = "/{0}";

		public GameObject[] Stars;
		
		ClassicObjective _objective;
		int _starCount;
		int _milestone;
		bool _initialized;

		public override void Setup(IGameMode mode)
		{
			var classicMode = mode as ClassicMode;
			if (classicMode == null) {
				gameObject.SetActive(false);
				return;
			}
			gameObject.SetActive(true);
			
			if (_initialized) return;
			_initialized = true;
			_objective = classicMode.Objective as ClassicObjective;
		}
		
		public override void LevelStart()
		{
			// Starting at 4 with milestone -1 lets the first PlayerTurn see a new milestone and
			// drop the count to 3 without hiding a star. Each later milestone change hides
			// Stars[2], then Stars[1], then Stars[0].
			_starCount = 4;
			_milestone = -1;
			foreach (var star in Stars) {
				star.SetActive(true);
			}
			PlayerTurn(LevelFlowState.Playing);
		}

		public override void PlayerTurn(LevelFlowState state)
		{
			var moves = _objective.Moves;
			MovesLabel.text = moves.ToString();
			
			// While winning, only the move count updates, so the stars and the milestone title
			// stay as they were.
			if (state == LevelFlowState.Winning) return;

			var milestone = _objective.NextStarMilestone;
			if (milestone == _milestone) return;
			_milestone = milestone;
			
			TitleLabel.text = string.Format(StringFormat, milestone);
			_starCount--;
			if (_starCount < 3) {
				Stars[_starCount].SetActive(false);
			}
		}
	}
}
