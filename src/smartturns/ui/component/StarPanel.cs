/*
 * Shows the stars earned in classic mode as three animated icons and hides itself in other modes.
 * Each icon gets a sound ID from SoundIDFormat with a 1-based index, giving star.1 to star.3 by
 * default.
 */
using com.evnetec.infra.audio;
using com.evnetec.smartturns.mode;
using UnityEngine;

namespace com.evnetec.smartturns.ui.component
{
	public class StarPanel : AnimatedIconsPanel
	{
		public string SoundIDFormat = "star.{0}";

		void Start()
		{
			var mode = core.Game.Instance.Mode as ClassicMode;
			if (mode == null) {
				gameObject.SetActive(false);
				return;
			}
			Setup(3, mode.StarsEarned, true);
		}

		protected override void SetupIcon(Animator icon, int index)
		{
			icon.GetComponent<SoundPlayer>().ID = string.Format(SoundIDFormat, index + 1);
		}
	}
}
