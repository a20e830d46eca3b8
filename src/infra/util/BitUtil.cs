/*
 * Bit helpers: population counts for 32- and 64-bit values, binary-string formatting, and
 * Int2Array, a growable list of 2-bit values (0 to 3) packed four per byte. Int2Array serializes
 * through its byte buffer and length. Its shift and byte-index fields are per-call scratch and are
 * not serialized.
 */
using System;
using System.Collections;
using UnityEngine;

namespace com.evnetec.infra.util
{
    public static class BitUtil
    {
        public static uint CountBits( uint v )
        {
            // Parallel count: this step leaves the number of set bits of each 2-bit pair in that
            // pair, and the next step sums pairs into 4-bit groups.
            v = v - ( ( v >> 1 ) & 0x55555555 ); // reuse input as temporary
            v = ( v & 0x33333333 ) + ( ( v >> 2 ) & 0x33333333 ); // temp
            // Each byte then holds its own count; multiplying by 0x1010101 sums all four into the
            // top byte, which the shift by 24 extracts. For 0xF0 this gives 4.
            return ( ( ( v + ( v >> 4 ) ) & 0xF0F0F0F ) * 0x1010101 ) >> 24;
        }

        public static int CountBits( ulong v )
        {
            v -= ( v >> 1 ) & 0x5555555555555555UL;
            v = ( v & 0x3333333333333333UL ) + ( ( v >> 2 ) & 0x3333333333333333UL );
            // Same steps in 64 bits. Here + binds tighter than &, so the mask applies to the sum
            // as in the 32-bit version, and the top byte is read with a shift of 56.
            return (int)( ( ( v + ( v >> 4 ) & 0xF0F0F0F0F0F0F0FUL ) * 0x101010101010101UL ) >> 56 );
        }

        /// <summary>
        /// Casting to long keeps the bit pattern, so values with the top bit set print as all 64
        /// digits.
        /// </summary>
        public static string ToBinaryString( ulong value ) { return Convert.ToString( (long)value, 2 ); }

        public static string ToBinaryString( uint value ) { return Convert.ToString( value, 2 ); }
    }

    [Serializable]
    public class Int2Array : IEnumerable
    {
        private const int      Base     = 4;
        private const int      MaxValue = 3;
        private       byte[]   _data;
        private       int      _length;
        [NonSerialized] private int      _shift;
        [NonSerialized] private int      _byteIndex;
        
        public long Capacity { get { return _data.Length * Base; } }
        
        public int Length
        {
            get { return _length; }
            set
            {
                // The buffer is resized to ceil(value / 4) bytes. Growing adds zeroed bytes, and a
                // Length of 0 leaves an empty buffer.
                int s = (int)Math.Ceiling( value / (float)Base );
                if( s != _data.Length )
                    Array.Resize( ref _data, s );
                _length = value;
            }
        }
        
        public Int2Array( long capacity )
        {
            // Capacity is rounded up to a multiple of 4, so 5 becomes 8 and gives 2 bytes.
            capacity = CalcCapacity( capacity );
            _data = new byte[ capacity / Base ];
            _length = 0;
        }

        public Int2Array() :this(Base) {}

        public int this[ int index ]
        {
            get
            {
                if( index < 0 || index >= _length )
                    throw new IndexOutOfRangeException("Given " + index + ". Expected: 0~" + ( _length - 1) );
                // Element k lives in byte k / 4 at bit offset (k % 4) * 2; index 5 reads byte 1,
                // bits 2 and 3.
                _shift = index % Base * 2;
                return ( _data[ index / Base ] & ( MaxValue << _shift ) ) >> _shift;
            }
            set
            {
                if( index < 0 || index >= _length )
                    throw new IndexOutOfRangeException("Given " + index + ". Expected: 0~" + ( _length - 1) );
                
                if( value < 0 || value > MaxValue )
                    throw new ArgumentOutOfRangeException("Given " + value + ". Expected: 0~"+MaxValue );

                _shift = index % Base * 2;
                _byteIndex = index / Base;
                // Clears the element's two bits before OR-ing in the new value, so the other
                // elements in the byte are untouched.
                _data[ _byteIndex ] = (byte)( _data[ _byteIndex ] & ~( MaxValue << _shift ) | ( value << _shift ) );
            }
        }

        public void Add( int value )
        {
            // Grows one byte, which is four slots, at a time once full. Length is bumped before
            // the write so the indexer's range check passes.
            if( _length >= Capacity ) Array.Resize( ref _data, _data.Length + 1 );
            _length++;
            this[ _length - 1 ] = value;
        }

        public void Clear()
        {
            // Leaves one zeroed byte, so Capacity is 4 after clearing.
            Array.Resize( ref _data, 1 );
            _data[ 0 ] = 0;
            _length = 0;
        }

        private static long CalcCapacity( long length )
        {
            return length + ( length % Base == 0 ? 0 : Base - length % Base );
        }

        public IEnumerator GetEnumerator()
        {
            int length = 0;
            foreach( byte b in _data )
            {
                // Bytes are read low bits first, matching the indexer's layout. The count stops
                // the walk after Length items, even partway through a byte.
                if( ++length > Length ) yield break;
                yield return b & MaxValue;

                if( ++length > Length ) yield break;
                yield return ( b & 0xC ) >> 2;

                if( ++length > Length ) yield break;
                yield return ( b & 0x30 ) >> 4;

                if( ++length > Length ) yield break;
                yield return ( b & 0xC0 ) >> 6;
            }
        }
    }
}
