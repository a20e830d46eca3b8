/*
 * On entering this animator state, starts the current level and switches the music into level
 * mode.
 */
using com.evnetec.smartturns.core;
using UnityEngine;

namespace com.evnetec.smartturns.state
{
	public class LevelState : StateMachineBehaviour
	{
		public override void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
		{
			var game = Game.Instance;
			game.Level.LevelStart();
			game.Music.EnterLevel();
		}
	}
}
