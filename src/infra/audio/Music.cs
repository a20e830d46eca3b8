using UnityEngine;
using DG.Tweening;

namespace com.evnetec.infra.audio
{
    /// <summary>
    /// Plays one music track at a time on its source; an unknown id logs and keeps the current track.
    /// </summary>
    public class Music
    {
        private readonly AudioClip[] _clips;

        public AudioSource Source { get; private set; }

        public bool Muted
        {
            get { return Source.mute; }
            set { Source.mute = value; }
        }

        public Music( AudioSource source, AudioClip[] clips )
        {
            Source = source;
            _clips = clips;
        }

        public void Play( string id )
        {
            Play( id, Source.volume, true );
        }

        public void Play( string id, float volume, bool loop )
        {
            var clip = Sound.Find( _clips, id );
            if( clip == null ) return;

            Source.clip   = clip;
            Source.volume = volume;
            Source.loop   = loop;
            Source.Play();
        }

        public void VolumeFadeTo( float duration, float volume )
        {
            Source.DOFade( volume, duration );
        }
    }
}
