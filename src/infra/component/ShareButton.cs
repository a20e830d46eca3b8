/*
 * Opens the Android share chooser with a localized subject, body and chooser title when the
 * attached Button is clicked or Share is called. A coroutine does the work, and the _processing
 * flag guards it so that overlapping requests are ignored. The Java intent is built through
 * Unity's AndroidJavaClass and AndroidJavaObject wrappers and is started from the current Unity
 * activity.
 */
using UnityEngine;
using UnityEngine.UI;

using System.Collections;

using com.evnetec.infra.localization;

namespace com.evnetec.infra.component {


  [RequireComponent(typeof(Button))]
  public class ShareButton : MonoBehaviour {

    [SerializeField]
    protected string TitleKey;
    [SerializeField]
    protected string SubjectKey;
    [SerializeField]
    protected string ContentKey;

    private bool _processing;

    private void Start() {
      this.GetComponent<Button>().onClick.AddListener(this.Share);
    }

    public void Share() {
      this.StartCoroutine(this.AndroidShare());
    }

    private IEnumerator AndroidShare() {
      // A request that arrives while an earlier one is still pending is dropped without sharing.
      if (this._processing) {
        yield break;
      }

      this._processing = true;
      // The flag is set before this one-frame wait. Clicks that arrive during that frame therefore
      // hit the guard above and do not open a second chooser.
      yield return null;

      AndroidJavaClass intentClass = new AndroidJavaClass("android.content.Intent");
      AndroidJavaObject intentObject = new AndroidJavaObject("android.content.Intent");
      intentObject.Call<AndroidJavaObject>("setAction", intentClass.GetStatic<string>("ACTION_SEND"));
      intentObject.Call<AndroidJavaObject>("setType", "text/plain");
      intentObject.Call<AndroidJavaObject>("putExtra", intentClass.GetStatic<string>("EXTRA_SUBJECT"), 
          Localization.Get(this.SubjectKey));
      intentObject.Call<AndroidJavaObject>("putExtra", intentClass.GetStatic<string>("EXTRA_TEXT"), 
          Localization.Get(this.ContentKey));

      AndroidJavaClass unity = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
      AndroidJavaObject currentActivity = unity.GetStatic<AndroidJavaObject>("currentActivity");
      // createChooser wraps the send intent so the user can pick the target app. The chooser is
      // titled with the localized text of TitleKey.
      AndroidJavaObject jChooser = intentClass.CallStatic<AndroidJavaObject>("createChooser", intentObject, 
          Localization.Get(this.TitleKey));
      currentActivity.Call("startActivity", jChooser);

      this._processing = false;
    }
  }
}
