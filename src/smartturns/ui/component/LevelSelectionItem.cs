/*
 * Draws one level button with a 1-based label. Stars below starsEarned are drawn at full alpha and
 * the rest at 0.2. A negative starsEarned makes the button non-interactable at half opacity and
 * hides every star.
 */
using UnityEngine;
using UnityEngine.UI;

namespace com.evnetec.smartturns.ui.component
{
	public class LevelSelectionItem : MonoBehaviour
	{
		public Text Label;
		public Button Button;
		public Image[] Stars;

		public void Setup(int itemIndex, int starsEarned)
		{
			Label.text = (itemIndex + 1).ToString("##,##0");
			var enabled = starsEarned >= 0;
			Enabled = enabled;
			if (enabled) {
				for (var i = 0; i < Stars.Length; ++i) {
					SetAlpha(Stars[i], i < starsEarned ? 1 : 0.2f);
				}
			} else {
				foreach (var star in Stars) {
					SetAlpha(star, 0);
				}
			}
		}

		public bool Enabled {
			set {
				Button.interactable = value;
				var opacity = value ? 1 : 0.5f;
				SetAlpha(Label, opacity);
				SetAlpha(Button.image, opacity);
			}
		}

		/// <summary>
		/// Only the alpha changes; the graphic's RGB is kept.
		/// </summary>
		static void SetAlpha(Graphic graphic, float alpha)
		{
			var color = graphic.color;
			color.a = alpha;
			graphic.color = color;
		}
	}
}
