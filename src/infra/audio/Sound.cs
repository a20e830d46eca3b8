/*
 * Resolves ids to clips by name through the static Find, which Music shares, and plays them with
 * PlayOneShot so each sound overlaps the last.
 */
using UnityEngine;

namespace com.evnetec.infra.audio
{
    /// <summary>
    /// Plays short sounds over each other on one source; muted plays nothing.
    /// </summary>
    public class Sound
    {
        private readonly AudioSource _source;
        private readonly AudioClip[] _clips;

        public bool Muted { get; set; }

        public Sound( AudioSource source, AudioClip[] clips )
        {
            _source = source;
            _clips  = clips;
        }

        public void Play( string id )
        {
            if( Muted ) return;

            var clip = Find( _clips, id );
            if( clip != null ) _source.PlayOneShot( clip );
        }

        /// <summary>
        /// The first clip with a matching name wins; a miss logs a warning and returns null, which
        /// Play checks.
        /// </summary>
        internal static AudioClip Find( AudioClip[] clips, string id )
        {
            foreach( var clip in clips )
                if( clip.name == id ) return clip;

            Debug.LogWarning( "There is no audio clip " + id );
            return null;
        }
    }
}
