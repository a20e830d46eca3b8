/*
 * Reports the currently configured theme ID to game analytics whenever SendEvent is called, for
 * example from a UI event.
 */
using com.evnetec.smartturns.analytics;
using com.evnetec.smartturns.core;
using UnityEngine;

namespace com.evnetec.smartturns.Assets.Scripts.UI.Component
{
    public class ThemeMarketAnalytics : MonoBehaviour
    {
        public void SendEvent()
        {
            GameAnalytics.ThemeSelected( Game.Instance.Config.ThemeID );
        }
    }
}
