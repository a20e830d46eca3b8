/*
 * Starts play by firing the state machine's play trigger. Play is virtual, so a subclass can add a
 * step before it.
 */
using com.evnetec.smartturns.mode;
using UnityEngine;
using UnityEngine.UI;

namespace com.evnetec.smartturns.ui.component
{
	public class ModeSelectionButton : MonoBehaviour
	{
		public GameModes Mode;
		public Button Button;

		public virtual void Play()
		{
			core.Game.Instance.StateMachine.SetTrigger("play");
		}
	}
}
