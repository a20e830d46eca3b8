using com.evnetec.infra.core;
using com.evnetec.smartturns.core;
using UnityEngine;

namespace com.evnetec.smartturns.state
{
	using ui.component;
	
	/// <summary>
	/// Starts game services when this animator state is entered, then fires the "play" trigger. The
	/// trigger fires directly if services finish with no loading popup, or through the popup's
	/// close event if one was opened.
	/// </summary>
	public class ServicesState : StateMachineBehaviour 
	{
		public ServicesLoadingPopup Popup;
		private ServicesLoadingPopup _popupInstance;

		public override void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
		{
			var game = Game.Instance;
			game.Background.SetActive(true);
			game.InitServices(OpenPopup, OnComplete);
		}

		private void OpenPopup()
		{
			_popupInstance = Flipflop.Popup.Show<ServicesLoadingPopup>(Popup);
			// Closing the popup, whether by the player or by Finish from OnComplete, fires the
			// "play" trigger.
			_popupInstance.OnClose.AddListener(Finish);
		}

		private void OnComplete()
		{
			// With a popup open, the trigger waits for it to close; otherwise it fires at once.
			if (_popupInstance != null)
				_popupInstance.Finish();
			else
				Finish();
		}

		private void Finish()
		{
			Game.Instance.StateMachine.SetTrigger("play");
		}
	}
}
