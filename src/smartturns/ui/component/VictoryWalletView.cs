/*
 * Wallet view for the victory screen that replays the coins just earned in classic mode. The label
 * starts at the balance minus the earnings. After AutoChangeValueDelay it moves to the balance and
 * plays the "play" animation. Wallet polling from the base class is held off until then; when
 * there are no earnings, polling starts at once.
 */
using System.Collections;
using com.evnetec.smartturns.core;
using com.evnetec.smartturns.mode;
using UnityEngine;

namespace com.evnetec.smartturns.ui.component
{
    public class VictoryWalletView : WalletView
    {
        public float AutoChangeValueDelay;

        private bool _canUpdate;
        protected override void Start()
        {
            base.Start();
            var game       = Game.Instance;
            var classicMode = game.Mode as ClassicMode;
            if( classicMode == null || classicMode.CoinsEarned <= 0)
            {
                _canUpdate = true;
                return;
            }
            
            // For example, a wallet of 500 with 120 earned shows 380 first, then 500.
            Label.StartValue = game.Wallet.Value - classicMode.CoinsEarned;
            StartCoroutine( SetValue(game.Wallet.Value) );
        }
        
        private IEnumerator SetValue(int value)
        {
            yield return new WaitForSeconds(AutoChangeValueDelay);
            Value = value;
            // Expects an Animator on the same object.
            GetComponent<Animator>().SetTrigger("play");
            _canUpdate = true;
        }

        protected override void Update()
        {
            if( !_canUpdate ) return;
            base.Update();
        }
    }
}
