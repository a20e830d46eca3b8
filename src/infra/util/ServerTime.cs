/*
 * Fetches the current time from a web address in a coroutine and parses a reply of six
 * colon-separated integers into a DateTime. Every outcome, success or failure, goes through
 * Finish, which clears Busy, records Success and LastTime, sets Ready and calls the optional
 * callback. CheckOnAwake starts one fetch when the component wakes.
 */
using System;
using System.Collections;
using UnityEngine;

namespace com.evnetec.infra.util
{
    public class ServerTime : MonoBehaviour
    {
        public     bool     CheckOnAwake = false;
        public     string   Address     = "http://time-service.example/time.php";
        public bool     Busy    { get; private set; }
        public bool     Ready   { get; private set; }
        public bool     Success { get; private set; }
        public DateTime LastTime { get; private set; }

        public void CheckTime( Action<DateTime,bool> timeRetrieved )
        {
            StartCoroutine( GetTime( timeRetrieved ) );
        }

        private void Awake()
        {
            if( CheckOnAwake ) CheckTime(null);
        }

        private IEnumerator GetTime( Action<DateTime,bool> onTimeRetrieved )
        {
            // A call made while a fetch is running ends here without invoking its callback and
            // without touching the state.
            if( Busy ) yield break;
            Busy = true;

            // Failures report this default DateTime with success set to false.
            DateTime time = new DateTime();
            if( string.IsNullOrEmpty( Address ) )
            {
                Finish( onTimeRetrieved, time, false );
                yield break;
            }

            using WWW www = new WWW( Address );
            yield return www;


            if( string.IsNullOrEmpty( www.text ) )
            {
                Finish( onTimeRetrieved, time, false );
                yield break;
            }

            // Fields are read as year, month, day, hour, minute and second, the argument order of
            // the DateTime constructor.
            string[] data = www.text.Split( ':' );

            if( data.Length != 6 )
            {
                Finish( onTimeRetrieved, time, false );
                yield break;
            }

            int[] intData = new int[ 6 ];
            for( int j = 0 ; j < 6 ; j++ )
            {
                if( int.TryParse( data[ j ], out intData[ j ] ) ) continue;
                Finish( onTimeRetrieved, time, false );
                yield break;
            }

            // Integers that parse but are out of range for a date fail like any other bad reply.
            try
            {
                time = new DateTime( intData[ 0 ], intData[ 1 ], intData[ 2 ], intData[ 3 ], intData[ 4 ], intData[ 5 ] );
            }
            catch( ArgumentOutOfRangeException )
            {
                Finish( onTimeRetrieved, time, false );
                yield break;
            }
            // The result carries no time-zone kind; it holds exactly the reply's fields.
            Finish( onTimeRetrieved, time, true );
        }

        private void Finish( Action<DateTime,bool> action, DateTime dateTime, bool success )
        {
            Busy = false;
            Success = success;
            LastTime = dateTime;
            Ready = true;
            // Ready stays true after the first result, so it shows that some fetch has finished,
            // not that LastTime is fresh.
            if( action != null ) action( dateTime, success );
        }
    }
}
