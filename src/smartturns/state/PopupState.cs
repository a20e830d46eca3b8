/*
 * On entering this animator state, shows the configured popup. On leaving, closes that same
 * instance only when CloseOnExit is set, otherwise it stays open.
 */
using com.evnetec.infra.core;
using com.evnetec.infra.ui.popup;
using UnityEngine;

namespace com.evnetec.smartturns.state
{
	public class PopupState : StateMachineBehaviour 
	{
		public Popup Popup;
		private Popup _popupInstance;
		public bool CloseOnExit;

		public override void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
		{
			_popupInstance = Flipflop.Popup.Show<Popup>(Popup);
		}

		public override void OnStateExit(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
		{
			if (CloseOnExit)
			{
				_popupInstance.Close();
			}
		}
	}
}
