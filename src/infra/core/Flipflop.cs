using com.evnetec.infra.audio;
using com.evnetec.infra.ui.popup;

namespace com.evnetec.infra.core
{
    /// <summary>
    /// Entry point to the shared services: music, sounds and popups, made by Setup from the scene's
    /// setup data.
    /// </summary>
    public static class Flipflop
    {
        public static Music        Music { get; private set; }
        public static Sound        Sound { get; private set; }
        public static PopupManager Popup { get; private set; }

        public static void Setup( FlipflopSetupData data )
        {
            Music = new Music( data.MusicSource, data.MusicClips );
            Sound = new Sound( data.SoundSource, data.SoundClips );
            Popup = new PopupManager( data.PopupRoot, data.ConfirmationPopup );
        }
    }
}
