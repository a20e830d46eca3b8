/*
 * Reward popup that shows the coin amount and plays one DOTween sequence. The background fades out
 * while the label flies to the target's position and takes on its local scale, and then the popup
 * closes.
 */
using com.evnetec.infra.ui.popup;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

namespace com.evnetec.smartturns.ui.popup
{
    public class AdvertisingRewardPopup : Popup
    {
        public float   FadeDelay;
        public float   FadeDuration;
        public float   InsertDelay;
        public float   InsertDuration;
        public Ease    InsertEase;

        [SerializeField]
        protected Image Background;

        [SerializeField]
        protected Text Label;
        private Sequence _sequence;

        public void Setup( int amount, Transform target )
        {
            Label.text = amount.ToString( "§#,##0" );

            _sequence = DOTween.Sequence()
                .OnComplete( Close );
            // Insert places each tween at an absolute time, so the tweens overlap. With FadeDelay
            // 0.5, FadeDuration 0.3, InsertDelay 0.6 and InsertDuration 0.4, the sequence ends and
            // Close runs at 1.0 s.
            _sequence.Insert( FadeDelay, Background.DOFade( 0, FadeDuration ) );
            _sequence.Insert( InsertDelay, Label.transform.DOMove( target.position, InsertDuration ).SetEase( InsertEase ) );
            _sequence.Insert( InsertDelay, Label.transform.DOScale( target.localScale, InsertDuration ).SetEase( InsertEase ) );
            _sequence.Play();
        }
    }
}
