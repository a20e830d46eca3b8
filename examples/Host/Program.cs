// The start: builds the scene, runs it to the menu printing each flow state and popup as it comes,
// then reads one command a line and prints the screen after each; quitting, or the end of the input,
// leaves the app as a phone does (the focus loss). Usage: Host [--data FOLDER] [--time-server URL]
// [--sign-in ok|fail|never]
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using GooglePlayGames;
using UnityEngine;

namespace Host
{
    public static class Program
    {
        public static int Main( string[] args )
        {
            var data       = Path.Combine( Path.GetTempPath(), "puzzle-host-data" );
            string server  = null;
            var signIn     = "ok";
            for( var i = 0; i + 1 < args.Length; i += 2 )
            {
                if( args[ i ] == "--data" ) data = args[ i + 1 ];
                else if( args[ i ] == "--time-server" ) server = args[ i + 1 ];
                else if( args[ i ] == "--sign-in" ) signIn = args[ i + 1 ];
            }

            var driver = new Driver( SceneBuilder.Build( data, server ) );
            PlayGamesPlatform.StandIn.SignInSucceeds = signIn != "fail";
            PlayGamesPlatform.StandIn.SignInDelay    = signIn == "never" ? float.PositiveInfinity : 0f;
            string state = null;
            var opened = new HashSet<Transform>();
            for( var t = 0f; t < 20f && state != "menu"; t += 1f / Driver.FrameRate )
            {
                if( driver.State != state ) Console.WriteLine( "state: " + ( state = driver.State ) );
                foreach( var popup in driver.Popups() )
                    if( opened.Add( popup ) ) Console.WriteLine( "popup opens: " + popup.name.Replace( "(Clone)", "" ) );
                EngineHost.Frame( 1f / Driver.FrameRate );
            }
            driver.Wait( Driver.StepSeconds );
            Console.WriteLine( "commands: tap ROW COL | press NAME | back | wait SECONDS | quit" );
            Console.Write( driver.Screen() );

            string line;
            while( ( line = Console.ReadLine() ) != null )
            {
                var parts = line.Trim().Split( new[] { ' ' }, 2 );
                var rest  = parts.Length > 1 ? parts[ 1 ].Trim() : "";
                switch( parts[ 0 ] )
                {
                    case "tap":
                        var cell = rest.Split( ' ' );
                        if( !driver.Tap( int.Parse( cell[ 0 ] ), int.Parse( cell[ cell.Length - 1 ] ) ) ) Console.WriteLine( "no level is on" );
                        break;
                    case "press":
                        if( !driver.Press( rest ) ) Console.WriteLine( "no button " + rest );
                        break;
                    case "back":
                        driver.Back();
                        break;
                    case "wait":
                        driver.Wait( float.Parse( rest, CultureInfo.InvariantCulture ) );
                        break;
                    case "quit":
                        return Leave();
                    case "":
                        continue;
                    default:
                        Console.WriteLine( "unknown command " + parts[ 0 ] );
                        continue;
                }
                Console.WriteLine( "> " + line.Trim() );
                Console.Write( driver.Screen() );
            }
            return Leave();
        }

        /// <summary>
        /// The player leaves the app: the focus loss, on which the game saves, and one frame.
        /// </summary>
        private static int Leave()
        {
            EngineHost.SendApplicationFocus( false );
            EngineHost.Frame( 1f / Driver.FrameRate );
            return 0;
        }
    }
}
