/*
 * Keeps a layout slot for the bottom banner collapsed until the game config has loaded and the
 * banner controller exists, then opens it to Height. If ads were removed, it destroys its own
 * object instead.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;
using com.evnetec.smartturns.ads;
using com.evnetec.smartturns.core;

namespace com.evnetec.smartturns.ads
{
    public class Banner : MonoBehaviour
    {
        public LayoutElement LayoutElement;
        public int Height;


        private void OnEnable()
        {
            // The slot is collapsed first so no empty gap shows while waiting; this runs again
            // each time the object is enabled.
            LayoutElement.preferredHeight = 0;
            StartCoroutine(WaitForGame());
        }

        private IEnumerator WaitForGame()
        {
            while (Game.Instance.Config == null)
                yield return null;

            if (Game.Instance.Config.AdsRemoved)
            {
                Destroy(gameObject);
                yield break;
            }

            while (Game.Instance.Banner == null)
                yield return null;

            LayoutElement.preferredHeight = Height;
        }
    }
}
