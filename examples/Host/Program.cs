// The start: builds the scene, runs it to the menu, then reads one command a line and prints the
// screen after each. Usage: Host [--data FOLDER] [--time-server URL]
using System;
using System.Globalization;
using System.IO;

namespace Host
{
    public static class Program
    {
        public static int Main( string[] args )
        {
            var data       = Path.Combine( Path.GetTempPath(), "puzzle-host-data" );
            string server  = null;
            for( var i = 0; i + 1 < args.Length; i += 2 )
            {
                if( args[ i ] == "--data" ) data = args[ i + 1 ];
                else if( args[ i ] == "--time-server" ) server = args[ i + 1 ];
            }

            var driver = new Driver( SceneBuilder.Build( data, server ) );
            driver.WaitFor( "menu", 20f );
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
                        return 0;
                    case "":
                        continue;
                    default:
                        Console.WriteLine( "unknown command " + parts[ 0 ] );
                        continue;
                }
                Console.WriteLine( "> " + line.Trim() );
                Console.Write( driver.Screen() );
            }
            return 0;
        }
    }
}
