/*
 * Undo button for modes with a moves objective. Setup subscribes once to the objective's move
 * changes and hides the button when there are fewer than two total moves. Otherwise it shows the
 * button, enabled only when movesCount is below totalMoves. Later move updates re-evaluate
 * interactivity and play a highlight when the button turns on.
 */
using com.evnetec.smartturns.core;
using com.evnetec.smartturns.mode;
using com.evnetec.smartturns.tutorial;
using UnityEngine;
using UnityEngine.UI;

namespace com.evnetec.smartturns.ui.component
{
    public class TurnBackButton : MonoBehaviour
    {
        [SerializeField]
        protected Button Button;

        [SerializeField]
        protected Animator HighlightAnimator;

        private int  _totalMoves;
        private bool _initialized;

        public void Setup( int movesCount, int totalMoves )
        {
            if( !_initialized )
            {
                // This flag is set before the type check. A non-moves objective therefore logs the
                // error only once, and later Setup calls skip the subscription and go straight to
                // the visibility logic.
                _initialized = true;
                var objective = Game.Instance.Mode.Objective as IMovesObjective;
                if( objective == null )
                {
                    Debug.LogError( "Trying to create a turn back button out of a Moves Objective" );
                    return;
                }

                objective.MovesChanged += OnPlayerMove;
            }


            if( totalMoves < 2 )
            {
                gameObject.SetActive( false );
                return;
            }

            _totalMoves            = totalMoves;
            gameObject.SetActive( true );
            Button.interactable = movesCount < totalMoves;
            // The "reset" tutorial is requested on every Setup that leaves the button visible.
            Tutorial.Show( "reset" );
        }

        private void OnPlayerMove( int movesLeft )
        {
            // The button is enabled only when moves remain and fewer remain than the total. With 5
            // total, 5 left means disabled and 4 left means enabled, which also fires the
            // highlight because the button was off.
            var interactable = movesLeft > 0 && _totalMoves > movesLeft;
            if( interactable && !Button.interactable ) HighlightAnimator.SetTrigger( "highlight" );
            Button.interactable = interactable;
        }
    }
}
