// The host's part: runs frames and acts as the screen and the touch, from commands.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using GoogleMobileAds.Api;
using GooglePlayGames;
using UnityEngine;
using UnityEngine.Advertisements;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using com.evnetec.infra.core;
using com.evnetec.infra.singleton;
using com.evnetec.smartturns.level.board;
using com.evnetec.smartturns.market;
using com.evnetec.smartturns.ui.component;
using com.valmeto;

namespace Host
{
    public class Driver
    {
        public const float FrameRate   = 30f;
        /// <summary>
        /// Game time that passes after a tap, a press or back.
        /// </summary>
        public const float StepSeconds = 0.5f;

        public readonly HostScene Scene;

        /// <summary>
        /// How many sounds, ads and services' screens there were when the last command began.
        /// </summary>
        private int _sounds, _ads, _uis;

        public Driver( HostScene scene )
        {
            Scene = scene;
        }

        public string State
        {
            get { return Scene.Game.StateMachine.CurrentStateName; }
        }

        public void Wait( float seconds )
        {
            Mark();
            Run( seconds );
        }

        private static void Run( float seconds )
        {
            var frames = (int)Math.Round( seconds * FrameRate );
            for( var i = 0; i < frames; i++ )
                EngineHost.Frame( 1f / FrameRate );
        }

        /// <summary>
        /// Runs frames until the flow reaches the state, at most the given seconds; false if it didn't.
        /// </summary>
        public bool WaitFor( string state, float seconds )
        {
            for( var t = 0f; t < seconds && State != state; t += 1f / FrameRate )
                EngineHost.Frame( 1f / FrameRate );
            return State == state;
        }

        /// <summary>
        /// A touch at the centre of the cell, through the grid's input as the event system sends it;
        /// false when no level is on.
        /// </summary>
        public bool Tap( int row, int col )
        {
            Mark();
            if( !Scene.Level.IsPlaying ) return false;
            var input = Scene.Input;
            var scale = input.transform.localScale;
            var rows  = scale.y;
            var cols  = scale.x;
            var local = new Vector2( ( ( col + 0.5f ) / cols - 0.5f ) * 100f, -( ( row + 0.5f ) / rows - 0.5f ) * 100f );
            var world = input.transform.position;
            input.Touch( new PointerEventData( null ) { position = new Vector2( world.x + local.x * cols, world.y + local.y * rows ) } );
            Run( StepSeconds );
            return true;
        }

        private void Mark()
        {
            _sounds = AudioSource.Log.Count;
            _ads    = Advertisement.Shown.Count;
            _uis    = PlayGamesPlatform.StandIn.OpenedUis.Count;
        }

        /// <summary>
        /// Clicks the active, interactable button of that name or label in the newest popup (with
        /// none open, in the scene), else the GUI button with that text; false when there is none.
        /// </summary>
        public bool Press( string name )
        {
            Mark();
            var button = FindButton( name );
            if( button != null ) button.onClick.Invoke();
            else if( EngineHost.GuiButtons.Contains( name ) ) EngineHost.PressGuiButton( name );
            else return false;

            Run( StepSeconds );
            return true;
        }

        public void Back()
        {
            Mark();
            EngineHost.PressKey( KeyCode.Escape );
            Run( StepSeconds );
        }

        private Button FindButton( string name )
        {
            var popups     = Popups();
            var candidates = popups.Count > 0 ? popups[ 0 ].GetComponentsInChildren<Button>() : UnityEngine.Object.FindObjectsOfType<Button>();

            foreach( var button in candidates )
            {
                if( !button || !button.gameObject.activeInHierarchy || !button.interactable ) continue;
                var label = button.GetComponentInChildren<Text>();
                if( button.name == name || label != null && label.text == name ) return button;
            }
            return null;
        }

        /// <summary>
        /// The open popups, newest first.
        /// </summary>
        public List<Transform> Popups()
        {
            var popups = new List<Transform>();
            var root   = Scene.PopupRoot;
            for( var i = root.childCount - 1; i >= 0; i-- )
                if( root.GetChild( i ).gameObject.activeSelf ) popups.Add( root.GetChild( i ) );
            return popups;
        }

        public string Screen()
        {
            var screen = new StringBuilder();
            screen.AppendLine( "state: " + State );
            foreach( var popup in Popups() )
            {
                screen.Append( "popup " ).Append( popup.name.Replace( "(Clone)", "" ) ).AppendLine( ":" );
                Contents( screen, popup, false );
                foreach( var icons in popup.GetComponentsInChildren<AnimatedIconsPanel>() )
                {
                    screen.Append( "  " ).Append( icons.name ).Append( ": " );
                    foreach( var icon in icons.GetComponentsInChildren<Animator>() )
                        screen.Append( icon.GetBool( "filled" ) ? '*' : 'o' );
                    screen.AppendLine();
                }
            }

            var level = Scene.Level;
            if( level.IsPlaying && level.PlayerGridModel != null )
            {
                var player = level.PlayerGridModel;
                var target = (GridView)typeof( com.evnetec.smartturns.level.Level ).GetField( "TargetGrid",
                    System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic ).GetValue( level );
                screen.AppendLine( "target / player:" );
                for( var r = 0; r < player.Rows; r++ )
                {
                    screen.Append( "  " );
                    for( var c = 0; c < player.Cols; c++ )
                        screen.Append( target.Blocks != null && target.Blocks.Length > r * player.Cols + c && target[ r, c ].Side ? '#' : '.' );
                    screen.Append( "   " );
                    for( var c = 0; c < player.Cols; c++ )
                        screen.Append( player[ r * player.Cols + c ] == 1 ? '#' : '.' );
                    screen.AppendLine();
                }
                Contents( screen, level.transform, true );
            }

            var theme = Singleton<UIColorThemeManager>.Instance.Theme;
            if( theme )
            {
                var drawn = UnityEngine.Object.FindObjectsOfType<Graphic>();
                var colours = new List<string>();
                foreach( var element in theme.Elements )
                {
                    var graphic = Array.Find( drawn, g => ThemeTag( g ) == element.Tag && Opacity( g ) >= 0.5f );
                    if( graphic != null ) colours.Add( element.Tag + " " + Hex( graphic.color ) );
                }
                if( colours.Count > 0 ) screen.AppendLine( "colours: " + string.Join( ", ", colours ) );
            }

            foreach( var label in EngineHost.GuiLabels ) screen.AppendLine( "gui label: " + label );
            if( EngineHost.GuiButtons.Count > 0 ) screen.AppendLine( "gui buttons: " + string.Join( ", ", EngineHost.GuiButtons ) );
            foreach( var url in EngineHost.OpenedUrls ) screen.AppendLine( "opened: " + url );
            foreach( var call in EngineHost.AndroidCalls ) screen.AppendLine( "android: " + call );
            if( EngineHost.QuitRequested ) screen.AppendLine( "quit requested" );
            var music = Scene.MusicSource;
            if( music.isPlaying ) screen.AppendLine( "music: " + music.clip.name + ( music.mute ? " (muted)" : "" ) );
            var sounds = AudioSource.Log.Skip( _sounds ).Where( e => e.StartsWith( "oneshot " ) ).Select( e => e.Substring( 8 ) ).ToList();
            if( sounds.Count > 0 ) screen.AppendLine( "sounds: " + string.Join( ", ", sounds ) );
            if( Advertisement.Shown.Count > _ads ) screen.AppendLine( "ads shown: " + string.Join( ", ", Advertisement.Shown.Skip( _ads ) ) );
            if( BannerView.Live.Any( b => b.Loaded ) ) screen.AppendLine( "banner: up" );
            if( PlayGamesPlatform.StandIn.OpenedUis.Count > _uis ) screen.AppendLine( "services opened: " + string.Join( ", ", PlayGamesPlatform.StandIn.OpenedUis.Skip( _uis ) ) );
            if( Scene.ServerTime.Ready ) screen.AppendLine( "server time: " + ( Scene.ServerTime.Success ? Scene.ServerTime.LastTime.ToString( "yyyy-MM-dd HH:mm:ss" ) : "failed" ) );
            return screen.ToString();
        }

        /// <summary>
        /// A block draws the colour of its side; other graphics that of their tag.
        /// </summary>
        private static string ThemeTag( Graphic graphic )
        {
            var block = graphic.GetComponent<Block>();
            if( block == null ) return graphic.tag;
            return block.Side ? ColorTheme.Colors.Block : ColorTheme.Colors.BlockTwo;
        }

        /// <summary>
        /// The opacity a graphic is drawn at: its alpha times that of its canvas groups, 0 when inactive.
        /// </summary>
        private static float Opacity( Graphic graphic )
        {
            if( !graphic.gameObject.activeInHierarchy ) return 0f;
            var alpha = graphic.color.a;
            for( var t = graphic.transform; t != null; t = t.parent )
            {
                var group = t.GetComponent<CanvasGroup>();
                if( group != null ) alpha *= group.alpha;
            }
            return alpha;
        }

        private static string Hex( Color color )
        {
            return "#" + ( (int)Math.Round( color.r * 255 ) ).ToString( "X2" ) + ( (int)Math.Round( color.g * 255 ) ).ToString( "X2" )
                 + ( (int)Math.Round( color.b * 255 ) ).ToString( "X2" );
        }

        /// <summary>
        /// The shown texts and named images under the root, each within its button, then the
        /// buttons; the root's own image is left out.
        /// </summary>
        private static void Contents( StringBuilder screen, Transform root, bool parentName )
        {
            var images = new List<Graphic>();
            foreach( var graphic in root.GetComponentsInChildren<Graphic>() )
            {
                var shown = graphic.transform == root || graphic.GetComponentInParent<Button>() != null ? null : Shown( graphic );
                if( shown == null ) continue;
                if( graphic is Text )
                    screen.Append( "  " ).Append( parentName ? graphic.transform.parent.name + "." : "" ).Append( graphic.name ).Append( ": " ).AppendLine( shown );
                else images.Add( graphic );
            }
            foreach( var group in images.GroupBy( image => image.transform.parent ) )
                screen.Append( "  " ).Append( group.Key.name ).Append( ": " ).AppendLine( string.Join( " ", group.Select( image => image.name ) ) );
            foreach( var button in root.GetComponentsInChildren<Button>() )
                if( button.gameObject.activeInHierarchy )
                    screen.Append( "  [" ).Append( Label( button ) ).Append( button.interactable ? "]" : "] (disabled)" ).AppendLine();
        }

        /// <summary>
        /// The button's name, then the texts and named images shown inside it other than its own
        /// image and a label equal to its name.
        /// </summary>
        private static string Label( Button button )
        {
            var parts = new List<string>();
            foreach( var graphic in button.GetComponentsInChildren<Graphic>() )
            {
                var shown = graphic.gameObject == button.gameObject ? null : Shown( graphic );
                if( shown != null && shown != button.name ) parts.Add( shown );
            }
            return parts.Count == 0 ? button.name : button.name + ": " + string.Join( " ", parts );
        }

        /// <summary>
        /// What a player sees of the graphic, drawn at an opacity of 0.5 or more: a text's text, an
        /// image's name; null for a hidden or dimmed one, an empty text, an icon copied at run time
        /// or a block (the grids are drawn above).
        /// </summary>
        private static string Shown( Graphic graphic )
        {
            if( Opacity( graphic ) < 0.5f ) return null;
            var text = graphic as Text;
            if( text != null ) return string.IsNullOrEmpty( text.text ) ? null : text.text.Replace( "\n", " " );
            return graphic.name.EndsWith( "(Clone)" ) || graphic.GetComponent<Block>() != null ? null : graphic.name;
        }
    }
}
