/*
 * Clears the saved level state before firing play, so the level restarts fresh.
 */
using UnityEngine;

namespace com.evnetec.smartturns.ui.component
{
	public class StartOverButton : MonoBehaviour
	{
		public void Play()
		{
			var game = core.Game.Instance;
			game.Level.ClearState();
			game.StateMachine.SetTrigger("play");
		}
	}
}
