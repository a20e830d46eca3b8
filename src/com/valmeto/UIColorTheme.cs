using System;
using UnityEngine;

namespace com.valmeto
{
    [Serializable]
    public class ThemeElement
    {
        public string Tag;
        public Color  Color;
    }

    /// <summary>
    /// Colours by element tag.
    /// </summary>
    public class UIColorTheme : ScriptableObject
    {
        public ThemeElement[] Elements;

        /// <summary>
        /// The first element with the tag, or null.
        /// </summary>
        public ThemeElement GetElement( string tag )
        {
            return Array.Find( Elements, element => element.Tag == tag );
        }
    }
}
