/*
 * Number label that can ease toward a new value over AnimationTime. Setting Value in an animated
 * direction stores a target that Update moves toward and fires OnValueUp or OnValueDown. In a
 * direction that is not animated, the label jumps straight to the value. StartValue always jumps,
 * without firing events.
 */
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

namespace com.evnetec.smartturns.ui.component
{
    public class ValueLabel : MonoBehaviour
    {
        [SerializeField]
        protected bool AnimateOnDown;

        [SerializeField]
        protected bool AnimateOnUp = true;

        [SerializeField]
        protected string NumberFormat;

        [SerializeField]
        protected Text Label;

        public float AnimationTime = 1;

        public UnityEvent OnValueUp;
        public UnityEvent OnValueDown;

        private float _value;
        private float _targetValue;
        private float _elapsed;

        public float Value
        {
            set
            {
                _elapsed   = 0;
                // An equal value counts as going down, so with AnimateOnDown set it still fires
                // OnValueDown.
                var goesUp = value > _value;
                if( !goesUp && AnimateOnDown || goesUp && AnimateOnUp )
                {
                    _targetValue = value;
                    if( goesUp && OnValueUp != null )
                    {
                        OnValueUp.Invoke();
                    }
                    else if( !goesUp && OnValueDown != null )
                    {
                        OnValueDown.Invoke();
                    }
                }
                else
                {
                    _targetValue = value;
                    SetValue( value );
                }
            }
        }

        private void Update()
        {
            // Each frame lerps from the already-moved value with t = elapsed / AnimationTime,
            // reaching the target exactly when elapsed hits AnimationTime. Going from 0 to 100
            // over 1 s with 0.1 s frames gives 10, then 10 + 0.2 × 90 = 28, and finally 100 at 1
            // s.
            if( _value == _targetValue ) return;
            _elapsed += Time.deltaTime;
            if( _elapsed > AnimationTime ) _elapsed = AnimationTime;
            SetValue( Mathf.Lerp( _value, _targetValue, _elapsed / AnimationTime ) );
        }

        private void SetValue( float value )
        {
            _value      = value;
            Label.text = value.ToString( NumberFormat );
        }

        public float StartValue
        {
            set
            {
                _targetValue = value;
                SetValue( value );
            }
        }
    }
}
