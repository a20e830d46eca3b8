using System;
using System.IO;
using Host;
using com.evnetec.infra.persistence;
using com.evnetec.smartturns.core;
using UnityEngine;

namespace Tests
{
    /// <summary>
    /// The game as the start joins it: a fresh scene over a fresh data folder, driven like the host.
    /// </summary>
    public class Play
    {
        public readonly string DataPath;
        public Driver Driver { get; private set; }

        public Game Game
        {
            get { return Driver.Scene.Game; }
        }

        private Play( string dataPath )
        {
            DataPath = dataPath;
        }

        /// <summary>
        /// Builds the scene without running a frame, so settings can be made before the start.
        /// </summary>
        public static Play Build( string timeServer = null )
        {
            var play = new Play( Path.Combine( Path.GetTempPath(), "puzzle-tests", Guid.NewGuid().ToString( "N" ) ) );
            play.Driver = new Driver( SceneBuilder.Build( play.DataPath, timeServer ) );
            return play;
        }

        /// <summary>
        /// A fresh game run to the menu.
        /// </summary>
        public static Play ToMenu()
        {
            return Build().RunToMenu();
        }

        public Play RunToMenu()
        {
            if( !Driver.WaitFor( "menu", 20f ) ) throw new Exception( "The menu was not reached:\n" + Driver.Screen() );
            Driver.Wait( Driver.StepSeconds );
            return this;
        }

        /// <summary>
        /// Starts the game again over the same data, as a new launch would.
        /// </summary>
        public Play Restart()
        {
            Driver = new Driver( SceneBuilder.Build( DataPath, null ) );
            return RunToMenu();
        }

        /// <summary>
        /// Writes a player data file as the game saves it, under the data folder of the last build.
        /// </summary>
        public static void Seed<T>( string name, T data ) where T : new()
        {
            var file = new FilePersistence<T>();
            file.Load( name );
            file.Data = data;
            file.Save();
        }

        public void Press( string name )
        {
            if( !Driver.Press( name ) ) throw new Exception( "No button " + name + " on:\n" + Driver.Screen() );
        }

        /// <summary>
        /// The screen text, for asserting what the player sees.
        /// </summary>
        public string Screen
        {
            get { return Driver.Screen(); }
        }

        public string State
        {
            get { return Driver.State; }
        }
    }
}
