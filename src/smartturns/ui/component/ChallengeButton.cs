/*
 * Starts challenge play directly, unless the challenge mode has a valid autosave past level 0. In
 * that case it shows a popup asking whether to load the save.
 */
using com.evnetec.infra.core;
using com.evnetec.infra.ui.popup;
using com.evnetec.smartturns.mode;

namespace com.evnetec.smartturns.ui.component
{
	public class ChallengeButton : UnlockableModeSelectionButton
	{
		public Popup LoadConfirmationPopup;

		public override void Play()
		{
			var mode = core.Game.Instance.Mode as ChallengeMode;
			if (mode == null || !mode.AutoSave.Valid || mode.AutoSave.LevelID == 0) {
				core.Game.Instance.StateMachine.SetTrigger("play");
				return;
			}
			Flipflop.Popup.Show(LoadConfirmationPopup);
		}
	}
}
