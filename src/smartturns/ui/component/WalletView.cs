/*
 * Keeps a ValueLabel in step with the player's wallet. Start shows the balance without animation.
 * Update polls each frame and passes any changed balance to the label, which may animate it.
 */
using com.evnetec.smartturns.core;
using com.evnetec.smartturns.core.player;
using UnityEngine;

namespace com.evnetec.smartturns.ui.component
{
    public class WalletView : MonoBehaviour
    {
        [SerializeField]
        protected ValueLabel Label;
        
        protected int Value
        {
            get { return _value; }
            set
            {
                _value = value;
                Label.Value = value;
            }
        }

        private PlayerWallet _wallet;
        /// <summary>
        /// Holds -1 until Start copies in the real balance.
        /// </summary>
        private int          _value = -1;

        protected virtual void Start()
        {
            _wallet     = Game.Instance.Wallet;
            _value      = _wallet.Value;
            Label.StartValue = _value;
        }

        protected virtual void Update()
        {
            if( _wallet.Value == _value ) return;
            Value = _wallet.Value;
        }
    }
}
