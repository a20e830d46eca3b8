/*
 * Displays a game-over coin value. Setting Value updates the label, whose start value is zeroed in
 * Start, and fires the animator's play trigger.
 */
using UnityEngine;

namespace com.evnetec.smartturns.ui.component
{
	public class GameOverWalletView : MonoBehaviour
	{
		[SerializeField] protected ValueLabel Label;
		[SerializeField] protected Animator Animator;
		[SerializeField] protected WalletView WalletView;

		public int Value {
			set {
				Label.Value = value;
				Animator.SetTrigger("play");
			}
		}

		void Start()
		{
			Label.StartValue = 0;
		}

		public void EnableWalletView()
		{
			WalletView.enabled = true;
		}
	}
}
