/*
 * A paged list of colour themes built on MultipageContent. Each button is set up from ThemeLoader
 * with its purchased state and the current price. Buying goes through the theme market and then
 * selects the theme, and selecting writes the theme into the game config. Update pushes price
 * changes to every item, and OnDestroy saves the config only if the selected theme differs from
 * the one current at start.
 */
using com.evnetec.infra.ui.pagination;
using com.evnetec.smartturns.core;
using com.evnetec.smartturns.market;
using UnityEngine;
using UnityEngine.UI;

namespace com.evnetec.smartturns.ui.component
{
    public class ThemePanel : MultipageContent<ThemePurchaseButton>
    {
        [SerializeField]
        protected ToggleGroup ToggleGroup;
        private ThemeMarket _market;
        private int         _themePrice;
        private int _startingTheme;
        
        /// <summary>
        /// Called for each item as it is shown; the button whose index equals CurrentItem is marked
        /// as selected.
        /// </summary>
        protected override void OnChangeItem( ThemePurchaseButton button, int itemIndex )
        {
            button.Setup( ThemeLoader.Load( itemIndex ), _market.IsThemePurchased( itemIndex ), true, CurrentItem == itemIndex, _themePrice );
        }

        /// <summary>
        /// A null button means the selected theme is not on this page, so all toggles are cleared.
        /// </summary>
        protected override void OnChangePage( ThemePurchaseButton selectedButton )
        {
            if( selectedButton == null )
            {
                ToggleGroup.SetAllTogglesOff();
            }
            else
            {
                selectedButton.Toggle.isOn = true;
            }
        }

        protected override int GetItemCount()
        {
            return ThemeLoader.ThemeCount;
        }

        protected override void Start()
        {
            base.Start();
            _market = Game.Instance.ThemeMarket;
            _themePrice = _market.ThemePrice;
            // Read after base.Start, so it holds the item the base class settled on.
            _startingTheme = CurrentItem;
        }

        protected override int GetStartItem()
        {
            return Game.Instance.Config.ThemeID;
        }

        /// <summary>
        /// Each listener captures its own index parameter, so every button selects or buys its own
        /// theme.
        /// </summary>
        protected override void InitItem( ThemePurchaseButton button, int index )
        {
            button.Toggle.group = ToggleGroup;
            button.SelectButton.onClick.AddListener( () => SelectItemIndex( index ) );
            button.PurchaseButton.onClick.AddListener( () => Purchase( index ) );
        }

        public void Purchase( int index )
        {
            // Both the CanPurchaseTheme gate and the PurchaseTheme result must pass before the UI
            // changes; if either fails, nothing happens.
            if( !_market.CanPurchaseTheme )
            {
                return;
            }

            var purchaseButton = Items[ index ];
            if( !_market.PurchaseTheme( purchaseButton.Theme ) )
            {
                return;
            }

            // Swaps the buy button for the select button, which also stops UpdatePrice from
            // changing this item's label.
            purchaseButton.PurchaseButton.gameObject.SetActive( false );
            purchaseButton.SelectButton.gameObject.SetActive( true );
            purchaseButton.Toggle.isOn = true;
            SelectItemIndex( index );
        }

        public override void SelectItemIndex( int index )
        {
            base.SelectItemIndex( index );
            var button = Items[ index ];
            // The selection goes into the config immediately, but Save is called only from
            // OnDestroy.
            Game.Instance.Config.Theme = button.Theme;
            button.Toggle.isOn         = true;
        }

        private void Update()
        {
            // Polls the market price each frame and refreshes the labels only when the price has
            // changed.
            if( _themePrice == _market.ThemePrice )
            {
                return;
            }
            _themePrice = _market.ThemePrice;
            foreach( var item in Items )
            {
                item.UpdatePrice( _themePrice );
            }
        }

        private void OnDestroy()
        {
            var config = Game.Instance.Config;
            // If the theme matches the starting theme, there is nothing to save.
            if( config.ThemeID == _startingTheme ) return;
            config.Save();
        }
    }
}
