/*
 * Reads each table lazily on its first Get and caches it in Tables, so a resource is loaded once
 * until Initialize clears the cache and preloads the default table.
 */
using System.Collections.Generic;
using UnityEngine;

namespace com.evnetec.infra.localization
{
    /// <summary>
    /// String tables read from the text resources "localization/&lt;table&gt;", one "key=value" a
    /// line, "\n" standing for a new line. An unknown key returns the key.
    /// </summary>
    public static class Localization
    {
        private const string DefaultTable = "default";
        private const string PathFormat   = "localization/{0}";

        private static readonly Dictionary<string, Dictionary<string, string>> Tables = new Dictionary<string, Dictionary<string, string>>();

        public static void Initialize()
        {
            Tables.Clear();
            Load( DefaultTable );
        }

        public static string Get( string key )
        {
            return Get( DefaultTable, key );
        }

        public static string Get( string table, string key )
        {
            Dictionary<string, string> strings;
            // A missing resource still caches an empty table, so the load isn't retried and every
            // key returns itself.
            if( !Tables.TryGetValue( table, out strings ) ) strings = Load( table );

            string value;
            return strings.TryGetValue( key, out value ) ? value : key;
        }

        private static Dictionary<string, string> Load( string table )
        {
            var strings = new Dictionary<string, string>();
            var asset   = Resources.Load<TextAsset>( string.Format( PathFormat, table ) );
            if( asset != null )
            {
                foreach( var line in asset.text.Split( '\n' ) )
                {
                    var separator = line.IndexOf( '=' );
                    // Skips lines without '=' or starting with it, so no key is empty; a later
                    // duplicate key overwrites the earlier one.
                    if( separator <= 0 ) continue;
                    // The value keeps any further '=' signs; TrimEnd drops the '\r' that CRLF text
                    // leaves after splitting on '\n'.
                    strings[ line.Substring( 0, separator ) ] = line.Substring( separator + 1 ).TrimEnd( '\r' ).Replace( "\\n", "\n" );
                }
            }
            Tables[ table ] = strings;
            return strings;
        }
    }
}
