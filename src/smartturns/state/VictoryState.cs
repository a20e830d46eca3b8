using com.evnetec.smartturns.analytics;
using com.evnetec.smartturns.core;
using com.evnetec.smartturns.mode;
using UnityEngine;

namespace com.evnetec.smartturns.state
{
	public class VictoryState : StateMachineBehaviour 
	{
		public override void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
		{
			var game = Game.Instance;
			var classicMode = game.Mode as ClassicMode;
			// The life won every fifth Challenge level is given as the win is shown.
			if (game.Level.IsLevelEligibleToWinALife)
				game.Mode.PlayerHealth.AddLife();
			// Difficulty is reported one-based; non-classic modes report zero stars.
			GameAnalytics.LevelCompleted(game.Mode.Name, game.Level.Difficulty + 1, game.Mode.PlayerHealth.Lives, game.Wallet.Value, classicMode != null ? classicMode.StarsEarned : 0);
		}
	}
}
