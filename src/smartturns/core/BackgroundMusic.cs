/*
 * Plays the music tracks named in Stages: index 0 is the menu track and the rest are in-game
 * stages. During play, a stage change waits for the current track to finish. Looping is turned
 * off, a coroutine polls until the source stops, and then the new track starts. ExitLevel cancels
 * any such wait and switches back to track 0 at once, and both EnterLevel and ExitLevel fade the
 * volume.
 */
using System.Collections;
using UnityEngine;
using com.evnetec.infra.audio;
using com.evnetec.infra.core;

namespace com.evnetec.smartturns.core
{
    public class BackgroundMusic : MonoBehaviour
    {
        [SerializeField] protected float        InGameFadeDuration;
        [SerializeField] [Range(0f, 1f)] protected float InGameVolume;
        [SerializeField] protected float        MenuFadeDuration;
        [SerializeField] [Range(0f, 1f)] protected float MenuVolume;
        [SerializeField] [Space(10)] protected string[] Stages;
        [SerializeField] [Space(10)] protected int LevelsToChangeMusic = 5;

        private Music _music;
        /// <summary>
        /// The value -1 means nothing has played yet, so the first assignment of 0 always starts a
        /// track.
        /// </summary>
        private int _stageIndex = -1;
        private readonly WaitForEndOfFrame _waitToEndOfFrame = new WaitForEndOfFrame();


        private int Stage
        {
            set {
                // Assigning the current stage again does nothing, so the playing track is not
                // restarted.
                if (value == _stageIndex)
                    return;
                
                _stageIndex = value;
                _music.Play(Stages[_stageIndex], 1f, true);
            }
        }

        private void Start()
        {
            _music = Flipflop.Music;
        }

        public void PlayFirstStage()
        {
            Stage = 0;
        }

        public void NextStage()
        {
            if (_stageIndex == Stages.Length - 1)
                return;

            _music.Source.loop = false;
            // Cancels any stage change still waiting, so only the newest request takes effect.
            StopAllCoroutines();
            StartCoroutine(SetStage(_stageIndex + 1));
        }

        public void StageForDifficulty(int difficulty)
        {
            // Cycles over stages 1 to Stages.Length - 1 and skips the menu track. With
            // LevelsToChangeMusic 5 and four stages, difficulty 12 gives 2 % 3 + 1 = 3, and
            // difficulty 15 gives 0 + 1 = 1.
            int stage = (difficulty / LevelsToChangeMusic) % (Stages.Length - 1) + 1;

            if (stage == _stageIndex)
                return;
            
            _music.Source.loop = false;
            StopAllCoroutines();
            StartCoroutine(SetStage(stage));
        }

        private IEnumerator SetStage(int index)
        {
            while (_music.Source.isPlaying)
                yield return _waitToEndOfFrame;
            
            Stage = index;
        }

        public void EnterLevel()
        {
            _music.VolumeFadeTo(InGameFadeDuration, InGameVolume);
        }

        /// <summary>
        /// Switches to the menu track at once without waiting for the playing track to end, and
        /// drops a stage change still waiting for it.
        /// </summary>
        public void ExitLevel()
        {
            _music.VolumeFadeTo(MenuFadeDuration, MenuVolume);
            StopAllCoroutines();
            _music.Source.loop = true;
            Stage = 0;
        }
    }
}
