/*
 * Shows lives out of the maximum and handles exiting. When leaving costs a life, the player must
 * confirm first; otherwise the exit goes through at once.
 */
using com.evnetec.infra.core;
using com.evnetec.infra.ui.popup;
using com.evnetec.smartturns.core;
using com.evnetec.infra.localization;
using UnityEngine;

namespace com.evnetec.smartturns.ui.component
{
	public class PausePopup : Popup
	{
		public AnimatedIconsPanel LivesView;

		protected override void Start()
		{
			base.Start();
			var health = core.Game.Instance.Mode.PlayerHealth;
			LivesView.Setup(health.MaxLives, health.Lives);
		}

		public void Exit()
		{
			if (core.Game.Instance.Mode.ExitLoseLife) {
				Flipflop.Popup.ShowConfirmation(Localization.Get("exit_lose_life"), new[] { Localization.Get("cancel"), Localization.Get("exit") }, DoExit).SetCancelButton(0);
			} else {
				DoExit(1);
			}
		}

		void DoExit(int index)
		{
			// Index 1 is the confirmation's exit button; cancel, index 0, does nothing.
			if(index != 1) return;
			core.Game.Instance.StateMachine.SetTrigger("exit");
			Close();
		}
	}
}
