/*
 * Shows the icon only while the theme market reports that a theme can be bought. It keeps fetching
 * the market and wallet from the game until both exist. After that, each frame it compares the
 * coin balance and theme price with cached copies and re-evaluates visibility only when one of
 * them changes.
 */
using com.evnetec.smartturns.core;
using com.evnetec.smartturns.core.player;
using com.evnetec.smartturns.market;
using UnityEngine;

namespace com.evnetec.smartturns.ui.component
{
    [RequireComponent( typeof( CanvasGroup ) )]
    public class ThemeAvailableIcon : MonoBehaviour
    {
        private ThemeMarket  _market;
        private PlayerWallet _wallet;

        private int _themePrice;
        private int _coinAmount;

        /// <summary>
        /// Visibility is set through alpha rather than by deactivating the object, so Update keeps
        /// running and the icon can reappear.
        /// </summary>
        private CanvasGroup _canvasGroup;

        private void Start()
        {
            _canvasGroup = GetComponent<CanvasGroup>();
            TryGetDependencies();
        }

        private void Update()
        {
            if( _wallet == null || _market == null )
            {
                TryGetDependencies();
                return;
            }

            if( _coinAmount == _wallet.Value && _themePrice == _market.ThemePrice ) return;
            _themePrice = _market.ThemePrice;
            _coinAmount = _wallet.Value;
            SetVisible();
        }

        private void TryGetDependencies()
        {
            _market = Game.Instance.ThemeMarket;
            _wallet = Game.Instance.Wallet;
            // If either dependency is still missing, Update tries again on the next frame.
            if( _market == null || _wallet == null ) return;
            SetVisible();
        }

        private void SetVisible()
        {
            _canvasGroup.alpha = _market.CanPurchaseTheme ? 1f : 0f;
        }
    }
}
