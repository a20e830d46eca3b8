/*
 * Runs one level on top of the selected game mode. ModeSelected must come first, because every
 * later step asks the mode for level data, turn results and the next flow state. LevelStart builds
 * the target and player grids, either from a resumed game or from the level for the current
 * difficulty. Each touch goes through GridController.OnTurn into OnTurn, which stores the mode's
 * verdict in _state. When the turn animation ends, OnTurnAnimationFinished reads _state and either
 * unlocks input or plays the win or lose sequence, which ends in a state-machine trigger.
 */
using System.Collections;
using com.evnetec.infra.core;
using com.evnetec.infra.ui.popup;
using com.evnetec.smartturns.core;
using com.evnetec.smartturns.core.data;
using com.evnetec.smartturns.data;
using com.evnetec.smartturns.level.board;
using com.evnetec.smartturns.mode;
using com.evnetec.smartturns.ui.component;
using com.evnetec.smartturns.ui.popup;
using DG.Tweening;
using UnityEngine;

namespace com.evnetec.smartturns.level
{
    public class Level : MonoBehaviour
    {
#pragma warning disable 649
        [SerializeField] protected GridView                     TargetGrid;
        [SerializeField] public GridInput                       Input;
        [SerializeField] protected GridController               PlayerGrid;

        [SerializeField] protected Popup                        PausePopup;
        [SerializeField] protected TurnAnimator                 TurnAnimator;
        [SerializeField] protected FinishAnimation              FinishAnimation;
        [SerializeField] protected LevelPresentationPopup       LevelPresentationPopup;
        
        [SerializeField] protected TurnBackButton               TurnBackButton;
        [SerializeField] protected MovesLeftPanel[]             MovesLeftPanels;
#pragma warning restore 649

        // runtime-only
        private LevelFlowState      _state;
        
        /// <summary>
        /// Set by ModeSelected. Most members dereference it, so it must not be null once a level
        /// runs.
        /// </summary>
        private IGameMode           _mode;
        /// <summary>
        /// Non-null only for modes with history whose objective counts moves. It decides whether
        /// the turn-back button is shown.
        /// </summary>
        private IMovesObjective     _movesObjective;
        
        /// <summary>
        /// Level index passed to the mode. It is -1 until a level is loaded or resumed.
        /// </summary>
        private int                 _difficulty             = -1;
        /// <summary>
        /// Level data for the current difficulty. Clearing it makes the next LevelStart load level
        /// 0 again.
        /// </summary>
        private LevelData           _levelData;

        public GridModel            PlayerGridModel { get; private set; }
        
        public bool                 IsLevelEligibleToWinALife
        {
            get { return _mode.IsEligibleToWinALife; }
        }

        public System.Action<LevelFlowState> OnPlayerTurn { get; set; }

        private void Start()
        {
            // Each player turn reaches the mode through OnTurn, and the end of its animation
            // drives the flow in OnTurnAnimationFinished.
            PlayerGrid.OnTurn += OnTurn;
            TurnAnimator.OnAnimationFinished += OnTurnAnimationFinished;
        }
        
        public bool IsPlaying 
        { 
            get { return gameObject.activeSelf; } 
            set
            {
                gameObject.SetActive(value);
                
                // The screen stays awake while playing. Stopping also drops the level data, so the
                // next start does not reuse a finished level.
                if (value)
                    Screen.sleepTimeout = SleepTimeout.NeverSleep;
                else
                {
                    Screen.sleepTimeout = SleepTimeout.SystemSetting;
                    _levelData          = null;
                }
            }
        }
        
        private void OnTurn(int index, ulong data, bool backMove)
        {
            // The mode decides from the touched index, the new grid bits and the direction whether
            // play goes on, is won or is lost.
            _state = _mode.OnTurn(index, data, backMove);

            MovesLeftPanels[_mode.Index].PlayerTurn(_state);
        }

        public void ModeSelected(IGameMode mode)
        {
            _mode = mode;
            _movesObjective = null;

            var modeWithHistory = _mode as IGameModeWithHistory;

            if (modeWithHistory == null)
                return;
            
            // Only history modes get a moves objective; other modes leave it null and hide the
            // turn-back button.
            _movesObjective = _mode.Objective as IMovesObjective;
        }

        private InitializationData GameStart()
        {
            foreach (var movesLeftPanel in MovesLeftPanels)
            {
                movesLeftPanel.Setup(_mode);
            }
            
            return _mode.GameStart();
        }

        public void LevelStart()
        {
            InitializationData data = null;

            // The mode's game-start hook runs only when the level is not already active. Non-null
            // data means a saved game to resume.
            if (!IsPlaying)
            {
                data = GameStart();
            }
            
            var loading = false;
            
            if (data != null)
            {
                _difficulty = data.LevelID;
                _levelData  = data.LevelData;
                loading     = true;
            }
            else if (_levelData == null)
            {
                // No resume and no level prepared by NextDifficulty, so it starts from level 0.
                // The Difficulty setter also loads _levelData.
                Difficulty = 0;
            }
            
            _state = LevelFlowState.Playing;

            gameObject.SetActive (true);

            Flipflop.Popup.Show<LevelPresentationPopup> (LevelPresentationPopup);
        
            // A resumed game restores the saved player bits; a fresh level uses the level's
            // starting bits. Both grids share the level's size.
            var playerGrid = new GridModel (_levelData.Rows, _levelData.Cols, data == null ? _levelData.PlayerGridData : data.PlayerGrid);

            TargetGrid.Build (new GridModel (_levelData.Rows, _levelData.Cols, _levelData.TargetGridData));
            // 9 is the buffer size for the turn animator, and one turn inverts at most a 3x3
            // neighbourhood.
            PlayerGrid.Setup (playerGrid, 9);
        
            PlayerGridModel = playerGrid;
            
            _mode.LevelStart(_difficulty, _levelData, loading);

            Input.Locked = false;
            
            if (_movesObjective != null)
            {
                TurnBackButton.Setup(_movesObjective.Moves, _levelData.MovesCount);
            }
            else
            {
                TurnBackButton.gameObject.SetActive(false);
            }
            
            MovesLeftPanels[_mode.Index].LevelStart();
        }

        public int Difficulty
        {
            get { return _difficulty; }
            set
            {
                Game.Instance.Music.StageForDifficulty(value);

                _difficulty = value;
                // _difficulty is assigned first because this call reads it back through the
                // getter.
                _levelData  = _mode.LevelDataForDifficulty (Difficulty);
            }
        }

        public int NextDifficulty()
        {
            // -1 tells the caller there is no next level because the player is out of health.
            // Otherwise the next level's data is loaded here and used by the next LevelStart.
            if (!_mode.PlayerHealth.IsAlive) return -1;

            Difficulty = _difficulty + 1;

            return _difficulty;
        }

        public void OnTurnAnimationFinished()
        {
            switch(_state)
            {
                // The turn is over and play goes on, so touches are accepted again. GridInput
                // locked itself on the touch.
                case LevelFlowState.Playing:
                    Input.Locked = false;
                    return;
                case LevelFlowState.Winning:
                    FinishAnimation.WinAnimation(
                        PlayerGrid.View.Blocks, 
                        PlayerGridModel.Rows, 
                        PlayerGridModel.Cols,
                        OnWinAnimationFinished);
                    return;
                // Game over first clears the auto-save and then shares the lose animation with
                // every state other than Playing and Winning.
                case LevelFlowState.GameOver:
                    ClearState();
                    break;
            }

            FinishAnimation.LoseAnimation(
                PlayerGrid.View.Blocks, 
                PlayerGridModel.Rows, 
                PlayerGridModel.Cols,
                OnLoseAnimationFinished);
        }

        private void OnWinAnimationFinished()
        {
            _state = LevelFlowState.Won;

            Game.Instance.StateMachine.SetTrigger ("win");
        }

        private void OnLoseAnimationFinished()
        {
            // A plain loss fires "lose". Any other state reaching here, such as GameOver, ends the
            // game without clearing the save a second time.
            if (_state == LevelFlowState.Lose)
                Game.Instance.StateMachine.SetTrigger("lose");
            else
                GameOver (false);
        }

        public void GameOver(bool clearState)
        {
            if (clearState)
                ClearState();
            
            _levelData = null;
            _mode.GameOver();
            
            Game.Instance.StateMachine.SetTrigger ("game over");
        }
        
        public void Exit()
        {
            _levelData = null;
            _mode.LevelExit();

            SaveState ();
        }

        private void OnApplicationFocus(bool focused)
        {
            // Saves when the app loses focus, so an auto-save mode can resume from this point.
            if (!focused)
                SaveState();
        }

        public void SaveState()
        {
            var autoSaveMode = _mode as IGameModeWithAutoSave;

            if (autoSaveMode == null)
                return;

            autoSaveMode.Save();
        }

        public void ClearState()
        {
            var autoSaveMode = _mode as IGameModeWithAutoSave;
            
            if (autoSaveMode == null)
                return;

            autoSaveMode.Clear();
        }

        public void HistoryBack()
        {
            var modeHistory = _mode as IGameModeWithHistory;
            
            if (modeHistory == null)
                return;

            // Input stays locked through the delay and the undo; with an empty history it is
            // unlocked after the delay.
            Input.Locked = true;
            
            StartCoroutine(DoHistoryBack(modeHistory));
        }

        private IEnumerator DoHistoryBack(IGameModeWithHistory mode)
        {
            // After the one-second delay the mode pops the last move. A negative index means
            // nothing was left to undo.
            yield return new WaitForSeconds(1);
            
            var move = mode.HistoryBack();
            
            if (move < 0)
            {
                Input.Locked = false;
                yield break;
            }
            
            // Replays the recorded cell as a back move. Inverting the same neighbourhood again
            // cancels it, and OnTurnAnimationFinished unlocks input afterwards.
            PlayerGrid.MoveBack(move);
        }

        public void Pause()
        {
            // Pausing is refused during a turn animation or any other locked phase, so the pause
            // popup cannot interrupt a turn in progress.
            if (_state != LevelFlowState.Playing || Input.Locked)
                return;

            Input.Locked = true;
            Flipflop.Popup.Show<Popup> (PausePopup).OnClose.AddListener(OnPausePopupClosed);
        }

        private void OnPausePopupClosed()
        {
            Input.Locked = false;
        }
    }
}
