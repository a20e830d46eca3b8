/*
 * Shows the autosaved challenge level as a 1-based number, so LevelID 4 shows 5. The button hides
 * itself when there is no valid autosave beyond level 0, and Continue fires the play trigger.
 */
using com.evnetec.smartturns.core;
using UnityEngine;
using UnityEngine.UI;
using com.evnetec.smartturns.mode;

namespace com.evnetec.smartturns.ui.component
{
	public class ContinueButton : MonoBehaviour
	{
		public Text CurrentLevelLabel;
		
		void Start()
		{
			var mode = core.Game.Instance.Mode as ChallengeMode;
			if(mode == null || !mode.AutoSave.Valid || mode.AutoSave.LevelID == 0) {
				Debug.LogWarning("Trying to create a continue button without an auto saved state");
				gameObject.SetActive(false);
				return;
			}
			CurrentLevelLabel.text = (mode.AutoSave.LevelID + 1).ToString();
		}
		
		public void Continue()
		{
			core.Game.Instance.StateMachine.SetTrigger("play");
		}
	}
}
