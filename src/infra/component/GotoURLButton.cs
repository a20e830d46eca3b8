/*
 * Opens the configured URL with Application.OpenURL when Navigate is called; a null or empty URL
 * does nothing.
 */
using UnityEngine;



namespace com.evnetec.infra.component {
  public class GotoURLButton : MonoBehaviour {

    [SerializeField]
    protected string URL;

    public void Navigate() {
      if (string.IsNullOrEmpty(this.URL))
      {
        return;
      }
            
      Application.OpenURL(this.URL);
    }
  }
}
