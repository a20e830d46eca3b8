using UnityEngine;
using UnityEngine.UI;

namespace com.valmeto
{
    /// <summary>
    /// Holds the current theme; setting it colours every graphic whose tag the theme holds.
    /// </summary>
    public class UIColorThemeManager
    {
        private UIColorTheme _theme;

        public UIColorTheme Theme
        {
            get { return _theme; }
            set
            {
                _theme = value;
                foreach( var graphic in Object.FindObjectsOfType<Graphic>() )
                    ThemeUtil.ApplyColor( graphic, _theme );
            }
        }
    }
}
