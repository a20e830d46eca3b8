using System;
using System.Collections;
using UnityEngine;

namespace com.evnetec.infra.health
{
    /// <summary>
    /// Gives back one life every Seconds while below the maximum; the countdown starts when a life
    /// is lost from full.
    /// </summary>
    public class HealthRecharger
    {
        private readonly MonoBehaviour _host;
        private readonly IPlayerHealth _health;
        private readonly int           _seconds;

        private DateTime  _nextLife;
        private Coroutine _recharge;

        public HealthRecharger( MonoBehaviour host, IPlayerHealth health, int seconds )
        {
            _host    = host;
            _health  = health;
            _seconds = seconds;
            _health.Changed += OnHealthChanged;
        }

        /// <summary>
        /// Seconds to the next life; 0 at full lives.
        /// </summary>
        public int SecondsRemaining
        {
            get
            {
                if( _health.IsMaxed ) return 0;
                return Math.Max( 0, (int)Math.Ceiling( ( _nextLife - DateTime.UtcNow ).TotalSeconds ) );
            }
        }

        /// <summary>
        /// When the life now being recharged began (the last one earned, or the loss from full).
        /// </summary>
        public DateTime LastTimeEarnedLife
        {
            get { return _nextLife.AddSeconds( -_seconds ); }
        }

        /// <summary>
        /// Adds the lives earned since lastTimeEarnedLife, up to maxLives, and sets the health.
        /// </summary>
        public void Setup( DateTime lastTimeEarnedLife, int lives, int maxLives )
        {
            var earned = (int)Math.Min( maxLives, Math.Max( 0, ( DateTime.UtcNow - lastTimeEarnedLife ).TotalSeconds / _seconds ) );
            _health.Setup( Math.Min( lives + earned, maxLives ), maxLives );
            _nextLife = lastTimeEarnedLife.AddSeconds( (double)( earned + 1 ) * _seconds );

            if( _recharge == null ) _recharge = _host.StartCoroutine( Recharge() );
        }

        private void OnHealthChanged( bool earned, int lives )
        {
            if( !earned && lives == _health.MaxLives - 1 ) _nextLife = DateTime.UtcNow.AddSeconds( _seconds );
        }

        private IEnumerator Recharge()
        {
            while( true )
            {
                if( !_health.IsMaxed && DateTime.UtcNow >= _nextLife )
                {
                    _nextLife = _nextLife.AddSeconds( _seconds );
                    _health.AddLife();
                }
                yield return null;
            }
        }
    }
}
