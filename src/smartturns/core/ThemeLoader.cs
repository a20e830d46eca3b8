/*
 * Loads a colour theme asset by ID from Resources and wraps it together with its ID; a missing
 * asset yields null.
 */
using UnityEngine;
using com.evnetec.infra.persistence;
using com.evnetec.smartturns.market;

namespace com.evnetec.smartturns.core
{
    public static class ThemeLoader
    {
        /// <summary>
        /// ID 7 loads "themes/theme_07"; IDs of 100 and above use three digits.
        /// </summary>
        private const string ThemeFilePattern = "themes/theme_{0:00}";

        public const int ThemeCount = 60;
        
        public static ColorTheme Load(int id)
        {
            var theme = Resources.Load<valmeto.UIColorTheme>(string.Format(ThemeFilePattern, id));
            if (theme == null)
                return null;

            return new ColorTheme
            {
                ID = id,
                Theme = theme
            };
        }
    }
}
