using UnityEngine;
using UnityEngine.UI;
using com.evnetec.infra.core;

namespace com.evnetec.infra.audio.ui
{
    /// <summary>
    /// Plays SoundID each time the Button on this object is clicked.
    /// </summary>
    [RequireComponent( typeof( Button ) )]
    public class ButtonSound : MonoBehaviour
    {
        public string SoundID;

        private void Start()
        {
            GetComponent<Button>().onClick.AddListener( () => Flipflop.Sound.Play( SoundID ) );
        }
    }
}
