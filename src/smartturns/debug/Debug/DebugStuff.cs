/*
 * Draws the wallet balance in a fixed-size label at the bottom right corner of the screen, sized
 * by LabelStyle's fixed width and height.
 */
using System.Collections;
using com.evnetec.smartturns.core;
using com.evnetec.smartturns.core.player;
using UnityEngine;

namespace com.evnetec.smartturns.debug.Debug
{
    public class DebugStuff : MonoBehaviour
    {
        public GUIStyle LabelStyle;

        private Rect _rect;
        private PlayerWallet _wallet;
        private int _value;
        private string _valueString = "0";
        
        private void Start()
        {
            // The rectangle is computed once at Start, so it does not follow later changes to the
            // screen size.
            _rect = new Rect(Screen.width - LabelStyle.fixedWidth, Screen.height - LabelStyle.fixedHeight, LabelStyle.fixedWidth, LabelStyle.fixedHeight);
            StartCoroutine(WaitForWallet());
        }

        private IEnumerator WaitForWallet()
        {
            while (Game.Instance.Wallet == null)
                yield return null;

            _wallet = Game.Instance.Wallet;
        }

        
        private void Update()
        {
            if (_wallet == null)
                return;

            int value = _wallet.Value;

            // The text is rebuilt only when the balance changes; _value starts at 0, matching the
            // initial "0".
            if (value == _value)
                return;

            _value = value;
            // Uses group separators, so 12345 becomes "12,345" in cultures that use commas.
            _valueString = value.ToString("##,##0");
        }

        private void OnGUI()
        {
            GUI.Label(_rect, _valueString, LabelStyle);
        }
    }
}
