// The host's part: runs frames and acts as the screen and the touch, from commands.
using System;
using System.Collections.Generic;
using System.Text;
using UnityEngine;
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
            if( !Scene.Level.IsPlaying ) return false;
            var input = Scene.Input;
            var scale = input.transform.localScale;
            var rows  = scale.y;
            var cols  = scale.x;
            var local = new Vector2( ( ( col + 0.5f ) / cols - 0.5f ) * 100f, -( ( row + 0.5f ) / rows - 0.5f ) * 100f );
            var world = input.transform.position;
            input.Touch( new PointerEventData( null ) { position = new Vector2( world.x + local.x * cols, world.y + local.y * rows ) } );
            Wait( StepSeconds );
            return true;
        }

        /// <summary>
        /// Clicks the active, interactable button of that name or label, newest popup first, else
        /// the GUI button with that text; false when there is none.
        /// </summary>
        public bool Press( string name )
        {
            var button = FindButton( name );
            if( button != null ) button.onClick.Invoke();
            else if( EngineHost.GuiButtons.Contains( name ) ) EngineHost.PressGuiButton( name );
            else return false;

            Wait( StepSeconds );
            return true;
        }

        public void Back()
        {
            EngineHost.PressKey( KeyCode.Escape );
            Wait( StepSeconds );
        }

        private Button FindButton( string name )
        {
            var candidates = new List<Button>();
            foreach( var popup in Popups() )
                candidates.AddRange( popup.GetComponentsInChildren<Button>() );
            candidates.AddRange( UnityEngine.Object.FindObjectsOfType<Button>() );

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
                foreach( var text in popup.GetComponentsInChildren<Text>() )
                    if( text.gameObject.activeInHierarchy && !string.IsNullOrEmpty( text.text ) && text.GetComponentInParent<Button>() == null )
                        screen.Append( "  " ).Append( text.name ).Append( ": " ).AppendLine( text.text.Replace( "\n", " " ) );
                foreach( var button in popup.GetComponentsInChildren<Button>() )
                    if( button.gameObject.activeInHierarchy )
                        screen.Append( "  [" ).Append( Label( button ) ).Append( button.interactable ? "]" : "] (disabled)" ).AppendLine();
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
                foreach( var text in level.GetComponentsInChildren<Text>() )
                    if( text.gameObject.activeInHierarchy && text.GetComponentInParent<Button>() == null )
                        screen.Append( "  " ).Append( text.transform.parent.name ).Append( "." ).Append( text.name ).Append( ": " ).AppendLine( text.text );
                foreach( var button in level.GetComponentsInChildren<Button>() )
                    if( button.gameObject.activeInHierarchy )
                        screen.Append( "  [" ).Append( Label( button ) ).Append( button.interactable ? "]" : "] (disabled)" ).AppendLine();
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

        private static string Label( Button button )
        {
            var label = button.GetComponentInChildren<Text>();
            return label == null || label.text == button.name ? button.name : button.name + ": " + label.text;
        }
    }
}
