/*
 * When the chosen key goes down, sends the named message to the components of this GameObject,
 * using SendMessage with its default requirement of a receiver.
 */
using UnityEngine;

namespace com.evnetec.infra.ui {
  public class KeyboardShortcut : MonoBehaviour {

    public KeyCode Key;
    public string Message = "Press";
      
    private void Update() {
      if (Input.GetKeyDown(this.Key) && this.isActiveAndEnabled) {
        this.transform.SendMessage(this.Message);
      }
    }
  }
}
