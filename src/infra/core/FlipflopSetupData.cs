using System;
using UnityEngine;
using com.evnetec.infra.ui.popup;

namespace com.evnetec.infra.core
{
    /// <summary>
    /// What Flipflop.Setup needs from the scene; clips are found by their names.
    /// </summary>
    [Serializable]
    public class FlipflopSetupData
    {
        public Transform         PopupRoot;
        public ConfirmationPopup ConfirmationPopup;
        public AudioSource       MusicSource;
        public AudioSource       SoundSource;
        public AudioClip[]       MusicClips;
        public AudioClip[]       SoundClips;
    }
}
