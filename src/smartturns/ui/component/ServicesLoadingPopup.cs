/*
 * Finish hands Close to the loading animation, so the popup closes when that animation ends its
 * current loop.
 */
using com.evnetec.infra.ui.popup;

namespace com.evnetec.smartturns.ui.component
{
	public class ServicesLoadingPopup : Popup
	{
		public LoadingAnimation LoadingAnimation;
		
		public void Finish()
		{
			LoadingAnimation.Finish(Close);
		}
	}
}
