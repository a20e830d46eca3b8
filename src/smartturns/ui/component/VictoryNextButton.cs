/*
 * Disables the victory screen's next button and halves its image alpha when the current mode has
 * no next level.
 */
using com.evnetec.smartturns.core;
using UnityEngine;
using UnityEngine.UI;

namespace com.evnetec.smartturns.ui.component
{
    public class VictoryNextButton : MonoBehaviour
    {
        public Button Button;

        private void Start()
        {
            var hasNextLevel = Game.Instance.Mode.HasNextLevel;
            Button.interactable = hasNextLevel;
            if( hasNextLevel ) return;
            var color = Button.image.color;
            color.a           = 0.5f;
            Button.image.color = color;
        }
    }
}
