/*
 * Shows the current level's Difficulty plus Adjustment, so with the default of 1 a difficulty of 0
 * shows as 1.
 */
using com.evnetec.smartturns.mode;
using UnityEngine;
using UnityEngine.UI;

namespace com.evnetec.smartturns.ui.component
{
	public class LevelIDView : MonoBehaviour
	{
		[SerializeField] protected Text Label;
		[SerializeField] protected int Adjustment = 1;

		void Start()
		{
			Label.text = (core.Game.Instance.Level.Difficulty + Adjustment).ToString("##,###");
		}
	}
}
