/*
 * Ad removal purchase, offered only until ads are removed. It records the removal in config and
 * then destroys the banner controller and every Banner object in the loaded scenes.
 */
using com.evnetec.infra.store;
using com.evnetec.smartturns.ads;
using com.evnetec.smartturns.core;

namespace com.evnetec.smartturns.store
{
	public class RemoveAdsStoreProduct : AbstractStoreProduct 
	{
		public override bool Available { get { return !Game.Instance.Config.AdsRemoved; } }
		
		protected override void DoPurchase()
		{
			var game = Game.Instance;
			
			// remove ads in config
			game.Config.RemoveAds();
			
			// destroy controller
			var controller = game.Banner;
			// The controller is skipped when none exists, and the scene banners are still
			// destroyed.
			if (controller != null)
			{
				controller.Destroy();
			}
			
			foreach (var banner in UnityEngine.Object.FindObjectsOfType<Banner>())
			{
				UnityEngine.Object.Destroy(banner.gameObject);
			}
		}
	}
}
