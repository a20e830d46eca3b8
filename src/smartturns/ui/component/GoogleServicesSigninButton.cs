/*
 * Opens the services popup, signing the local user in first when needed. A successful sign-in also
 * clears the NoSocial config flag, and a failed one shows an error confirmation.
 */
using com.evnetec.infra.core;
using com.evnetec.infra.ui.popup;
using UnityEngine;
using UnityEngine.SocialPlatforms;

namespace com.evnetec.smartturns.ui.component
{
	public class GoogleServicesSigninButton : MonoBehaviour  
	{
		[SerializeField] protected Popup GoogleServicesPopup;

		public void SignIn()
		{
			if (Social.localUser.authenticated) {
				OpenServicesPopup();
			} else {
				Social.localUser.Authenticate(success => {
					if(success) {
						OpenServicesPopup();
						core.Game.Instance.Config.NoSocial = false;
					} else {
						Flipflop.Popup.ShowConfirmation("Something went wrong with your request.", "OK");
					}
				});
			}
		}

		void OpenServicesPopup()
		{
			Flipflop.Popup.Show(GoogleServicesPopup);
		}
	}
}
