/*
 * On entering this animator state, marks the level as not playing and, if PlayMusic is set in the
 * state, plays the first-stage music.
 */
using com.evnetec.smartturns.core;
using UnityEngine;

namespace com.evnetec.smartturns.state
{
	public class NotPlayingState : StateMachineBehaviour 
	{
		public bool PlayMusic;
		
		public override void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
		{
			var game = Game.Instance;
			game.Level.IsPlaying = false;
			if (PlayMusic)
			{
				game.Music.PlayFirstStage();
			}
		}
	}
}
