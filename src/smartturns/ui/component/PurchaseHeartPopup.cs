/*
 * Offers a heart purchase with its coin price when lives aren't full, or an OK-only message when
 * they are. A successful purchase closes the popup; a failed one opens the store popup instead.
 */
using com.evnetec.infra.core;
using com.evnetec.infra.localization;
using com.evnetec.infra.ui.popup;
using com.evnetec.smartturns.core;
using UnityEngine;
using UnityEngine.UI;

namespace com.evnetec.smartturns.ui.component
{
	public class PurchaseHeartPopup : Popup
	{
		[SerializeField] protected Popup StorePopup;
		[SerializeField] protected Text MessageLabel;
		[SerializeField] protected Text PriceLabel;
		[SerializeField] protected GameObject PurchaseButton;
		[SerializeField] protected GameObject OkButton;

		protected override void Start()
		{
			base.Start();
			if (core.Game.Instance.Mode.PlayerHealth.IsMaxed) {
				PurchaseButton.SetActive(false);
				OkButton.SetActive(true);
				MessageLabel.text = Localization.Get("lives_maxed");
			} else {
				PurchaseButton.SetActive(true);
				OkButton.SetActive(false);
				MessageLabel.text = Localization.Get("no_more_lives");
				// Adding a char to a string concatenates them, which puts the currency sign before
				// the price.
				PriceLabel.text = '§' + core.Game.Instance.CoinMarket.HeartPrice.ToString();
			}
		}

		public void Purchase()
		{
			if(core.Game.Instance.CoinMarket.PurchaseHeart()) {
				Close();
			} else {
				Flipflop.Popup.Show(StorePopup);
			}
		}
	}
}
