using UnityEngine;
using com.valmeto;

namespace com.evnetec.smartturns.market
{
    /// <summary>
    /// Wraps a UIColorTheme with its numeric id; colours can be read by element index or by tag.
    /// </summary>
    public class ColorTheme
    {
        /// <summary>
        /// Element tags of the block colours, as the theme files name them.
        /// </summary>
        public static class Colors
        {
            public const string Block    = "Block";
            public const string BlockTwo = "BlockTwo";
        }

        public int ID { get; set; }

        public UIColorTheme Theme { get; set; }

        public Color this[int index]
        {
            get { return Theme.Elements[index].Color; }
        }

        public Color this[string tag]
        {
            get { return Theme.GetElement(tag).Color; }
        }
    }
}
