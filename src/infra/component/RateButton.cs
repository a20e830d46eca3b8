/*
 * Hooks the attached Button to open this app's store page. The running platform decides whether
 * the iOS or the Android store link is used.
 */
using UnityEngine;
using UnityEngine.UI;


namespace com.evnetec.infra.component {
  [RequireComponent(typeof(Button))]
  public class RateButton : MonoBehaviour {

    [SerializeField]
    protected string AndroidAppID;
    [SerializeField]
    protected string IOSAppID;

    private void Start() {
      this.GetComponent<Button>().onClick.AddListener(this.Rate);
    }

    private void Rate() {
      if (Application.platform == RuntimePlatform.IPhonePlayer) {
        Application.OpenURL("itms-apps://itunes.apple.com/app/id" + this.IOSAppID);
        return;
      }
      // Every platform that is not iPhone, the editor included, falls through to the Android
      // market link.
      Application.OpenURL("market://details?id=" + this.AndroidAppID);
    }
  }
}
