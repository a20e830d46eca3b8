/*
 * Calls the utility library directly: bit counts and binary strings, the packed two-bit array, MD5
 * hex digests, prefab placement under a moved and scaled parent, and theme colours on a UI image.
 * The engine tests call EngineHost.Reset first so that objects from earlier tests do not leak in.
 */
using System;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using com.evnetec.infra.util;
using com.valmeto;

namespace Tests
{
    /// <summary>
    /// The library's calls, as the README's example makes them.
    /// </summary>
    public class LibraryTests
    {
        [Fact]
        public void BitCountsAndBinaryStrings()
        {
            Assert.Equal( 4u, BitUtil.CountBits( 0xF0u ) );
            Assert.Equal( 32u, BitUtil.CountBits( uint.MaxValue ) );
            Assert.Equal( 64, BitUtil.CountBits( ulong.MaxValue ) );
            // Bits 63, 32 and 0 are set, so both 32-bit halves must be counted.
            Assert.Equal( 3, BitUtil.CountBits( 0x8000000100000001UL ) );
            Assert.Equal( "101", BitUtil.ToBinaryString( 5u ) );
            Assert.Equal( new string( '1', 32 ), BitUtil.ToBinaryString( uint.MaxValue ) );
            // Leading zeros are dropped, as "101" for 5 shows, so only bit 63 makes this string 64
            // characters long.
            Assert.Equal( "1" + new string( '0', 63 ), BitUtil.ToBinaryString( 1UL << 63 ) );
        }

        [Fact]
        public void Int2ArrayKeepsTwoBitValuesAndGrows()
        {
            var values = new Int2Array();
            foreach( var v in new[] { 3, 1, 2, 0, 3 } ) values.Add( v );
            Assert.Equal( 8, values.Capacity );
            Assert.Equal( new[] { 3, 1, 2, 0, 3 }, values.Cast<int>() );
            values[ 1 ] = 2;
            Assert.Equal( new[] { 3, 2, 2, 0, 3 }, Enumerable.Range( 0, values.Length ).Select( i => values[ i ] ) );

            // A bad index throws IndexOutOfRangeException on both read and write. A value above 3
            // does not fit in two bits and throws ArgumentOutOfRangeException.
            Assert.Throws<IndexOutOfRangeException>( () => values[ 5 ] );
            Assert.Throws<IndexOutOfRangeException>( () => values[ -1 ] = 0 );
            Assert.Throws<ArgumentOutOfRangeException>( () => values[ 0 ] = 4 );

            values.Length = 2;
            Assert.Equal( new[] { 3, 2 }, values.Cast<int>() );
            values.Clear();
            Assert.Empty( values );
        }

        [Fact]
        public void Md5OfAKnownInput()
        {
            Assert.Equal( "900150983CD24FB0D6963F7D28E17F72", MD5.CalculateMD5Hash( "abc" ) );
        }

        [Fact]
        public void PrefabsArePlacedLocallyOrGlobally()
        {
            EngineHost.Reset();
            var parent = new GameObject( "Parent" ).transform;
            parent.position = new Vector3( 10, 0, 0 );
            parent.localScale = new Vector3( 2, 2, 2 );
            var prefab = new GameObject( "Prefab" ).transform;

            var local = PrefabUtil.InstantiateLocal( prefab, parent, new Vector3( 1, 0, 0 ) );
            Assert.Same( parent, local.parent );
            // The offset is local to the parent: 10 + 1 × 2 = 12 in world space.
            Assert.Equal( 12f, local.position.x );
            var global = PrefabUtil.InstantiateGlobal( prefab, parent, new Vector3( 1, 0, 0 ), Vector3.one, new Vector3( 0, 0, 90 ) );
            Assert.Equal( 1f, global.position.x );
            // Here the offset is a world position, so the local x is (1 − 10) / 2 = −4.5.
            Assert.Equal( -4.5f, global.localPosition.x );
            Assert.Equal( 90f, global.eulerAngles.z );
        }

        [Fact]
        public void ThemeColourKeepsTheGraphicsAlpha()
        {
            EngineHost.Reset();
            var image = new GameObject( "Image" ).AddComponent<Image>();
            image.tag = "Button";
            image.color = new Color( 1, 1, 1, 0.5f );
            var theme = ScriptableObject.CreateInstance<UIColorTheme>();
            theme.Elements = new[] { new ThemeElement { Tag = "Button", Color = new Color( 1, 0, 0 ) } };

            ThemeUtil.ApplyColor( (Component)image, theme );
            Assert.Equal( new Color( 1, 0, 0, 0.5f ), image.color );
            image.tag = "Other";
            ThemeUtil.ApplyColor( image, new Color( 0, 0, 1, 0.5f ) );
            ThemeUtil.ApplyColor( image, theme );
            // The direct colour call multiplies the alphas, 0.5 × 0.5 = 0.25. The theme call above
            // kept 0.5 because red's alpha is 1. The theme has no element for "Other", so it
            // leaves the colour as the direct call set it.
            Assert.Equal( new Color( 0, 0, 1, 0.25f ), image.color );
        }
    }
}
