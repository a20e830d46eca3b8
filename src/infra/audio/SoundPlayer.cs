using UnityEngine;
using com.evnetec.infra.core;

namespace com.evnetec.infra.audio
{
    /// <summary>
    /// Plays the sound ID when Play is called, e.g. by an animation event.
    /// </summary>
    public class SoundPlayer : MonoBehaviour
    {
        public string ID;

        public void Play()
        {
            Flipflop.Sound.Play( ID );
        }
    }
}
