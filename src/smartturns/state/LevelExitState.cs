/*
 * On entering this animator state, exits the current level and switches the music out of level
 * mode.
 */
using com.evnetec.smartturns.core;
using UnityEngine;

namespace com.evnetec.smartturns.state
{
	public class LevelExitState : StateMachineBehaviour 
	{
		public override void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
		{
			var game = Game.Instance;
			game.Level.Exit();
			game.Music.ExitLevel();
		}
	}
}
