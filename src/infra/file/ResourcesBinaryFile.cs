/*
 * Loads a text asset from Resources by name and deserializes its bytes with the BinaryFormatter
 * into Data, returning false when no asset has that name.
 */
using System.IO;
using System.Runtime.Serialization.Formatters.Binary;
using UnityEngine;

namespace com.evnetec.infra.file
{
    /// <summary>
    /// Reads Data from a binary resource serialized with the BinaryFormatter.
    /// </summary>
    public class ResourcesBinaryFile<T>
    {
        /// <summary>
        /// Stays default(T) until a Load succeeds; a Load that returns false keeps the previous
        /// value.
        /// </summary>
        public T Data { get; private set; }

        public bool Load( string name )
        {
            var asset = Resources.Load<TextAsset>( name );
            if( asset == null ) return false;

            using( var stream = new MemoryStream( asset.bytes ) )
                Data = (T)new BinaryFormatter().Deserialize( stream );
            return true;
        }
    }
}
