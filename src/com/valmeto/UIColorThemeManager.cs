using UnityEngine;
using UnityEngine.UI;

namespace com.valmeto
{
    /// <summary>
    /// Holds the current theme; setting it colours every graphic whose tag the theme holds, inactive ones and
    /// the prefabs of popups opened later included.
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
                foreach( var graphic in Resources.FindObjectsOfTypeAll<Graphic>() )
                    ThemeUtil.ApplyColor( graphic, _theme );
            }
        }
    }
}
