/*
 * Store button for removing ads. When available, it buys the product and shows the main icon; when
 * not, it opens URL and shows the alternate icon.
 */
using com.evnetec.smartturns.ui.component;
using UnityEngine;
using UnityEngine.Purchasing;

namespace com.evnetec.smartturns.ui.popup
{
	public class RemoveAdsButton : StoreItemButton
	{
		[Space(10)]
		[SerializeField] protected GameObject MainIcon;
		[SerializeField] protected GameObject AlternateIcon;

		[Space(10)]
		[SerializeField] protected string URL;
		
		public override bool Available {
			set {
				// Removing before adding keeps one listener of each when availability is set more than
				// once, and the other state's listener goes.
				if(value) {
					Button.onClick.RemoveListener(GoToURL);
					Button.onClick.RemoveListener(Purchase);
					Button.onClick.AddListener(Purchase);
					// Unsubscribing first keeps a single purchase-complete handler no matter how
					// often this runs.
					Product.OnPurchaseComplete -= OnPurchaseComplete;
					Product.OnPurchaseComplete += OnPurchaseComplete;
					AlternateIcon.SetActive(false);
					MainIcon.SetActive(true);
				} else {
					Button.onClick.RemoveListener(Purchase);
					Button.onClick.RemoveListener(GoToURL);
					Button.onClick.AddListener(GoToURL);
					// While unavailable, no purchase-complete handler stays attached.
					Product.OnPurchaseComplete -= OnPurchaseComplete;
					AlternateIcon.SetActive(true);
					MainIcon.SetActive(false);
				}
			}
		}

		void GoToURL()
		{
			Application.OpenURL (URL);
		}
	}
}
