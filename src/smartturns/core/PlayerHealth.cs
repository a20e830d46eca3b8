/*
 * Tracks a player's lives against a maximum and raises Changed whenever Lives is set, with a flag
 * that is true when the count went up.
 */
using System;
using UnityEngine;
using com.evnetec.infra.health;

namespace com.evnetec.smartturns.core
{
    public class PlayerHealth : IPlayerHealth
    {
        private int _lives;

        public event Action<bool,int> Changed;

        public int Lives
        {
            get { return _lives; }
            private set {
                bool up = _lives < value;
                _lives = value;

                if (Changed != null)
                    Changed(up, value);
            }
        }

        public int MaxLives { get; private set; }
        public bool IsMaxed { get { return Lives == MaxLives; } }
        public bool IsAlive { get { return Lives > 0; } }

        public void Setup(int maxLives)
        {
            // Lives is set before MaxLives, so Changed fires with the new count before MaxLives
            // matches it.
            Lives      = maxLives;
            MaxLives = maxLives;
        }

        public void Setup(int lives, int maxLives)
        {
            // The count is clamped to the maximum: Setup(5, 3) starts with 3 lives.
            Lives      = Mathf.Min(lives, maxLives);
            MaxLives = maxLives;
        }

        public void AddLife()
        {
            if (Lives >= MaxLives)
                return;

            Lives++;
        }

        public bool LoseLife()
        {
            // At zero, nothing changes and no event fires. Otherwise it returns whether a life
            // remains, so losing the last one returns false.
            if (_lives == 0)
                return false;

            Lives--;

            return _lives > 0;
        }
    }
}
