using System.IO;
using System.Runtime.Serialization.Formatters.Binary;
using UnityEngine;

namespace com.evnetec.infra.persistence
{
    /// <summary>
    /// Keeps Data in a binary file under the persistent data path; a missing file gives a new T.
    /// </summary>
    public class FilePersistence<T> where T : new()
    {
        private string _path;

        public T Data { get; set; }

        public void Load( string name )
        {
            _path = Path.Combine( Application.persistentDataPath, name );
            if( !File.Exists( _path ) )
            {
                Data = new T();
                return;
            }

            using( var stream = File.OpenRead( _path ) )
                Data = (T)new BinaryFormatter().Deserialize( stream );
        }

        public void Save()
        {
            Directory.CreateDirectory( Path.GetDirectoryName( _path ) );
            using( var stream = File.Create( _path ) )
                new BinaryFormatter().Serialize( stream, Data );
        }
    }
}
