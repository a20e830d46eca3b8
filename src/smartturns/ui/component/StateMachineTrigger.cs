/*
 * Fires any named trigger on the game state machine, for example from a UI event.
 */
using UnityEngine;

namespace com.evnetec.smartturns.ui.component
{
	public class StateMachineTrigger : MonoBehaviour
	{
		public void TriggerState(string state)
		{
			core.Game.Instance.StateMachine.SetTrigger(state);
		}
	}
}
