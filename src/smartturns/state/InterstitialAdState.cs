/*
 * On entering this animator state, picks an interstitial ad by the current level's difficulty. The
 * "exit" trigger fires right away or when the ad callback runs, whatever its result.
 */
using com.evnetec.smartturns.ads;
using com.evnetec.smartturns.core;
using com.evnetec.smartturns.mode;
using UnityEngine;

namespace com.evnetec.smartturns.state
{
	public class InterstitialAdState : StateMachineBehaviour 
	{
		public override void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
		{
			var difficulty = Game.Instance.Level.Difficulty;
			// Difficulty 0 to 2 shows no ad, 3 and 4 show the short ad, and 5 and above show the
			// long one.
			if (difficulty < 3)
			{
				animator.SetTrigger("exit");
				return;
			}

			// early levels show a shorter interstitial
			if(difficulty < 5)
				Ads.ShowShortInterstitial(success => animator.SetTrigger("exit"));
			else
				Ads.ShowLongInterstitial(success => animator.SetTrigger("exit"));
		}
	}
}
