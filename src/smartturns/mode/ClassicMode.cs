/*
 * Runs the fixed level sequence loaded from "classic.levels". Best stars per level are kept in a
 * persisted progress file, and each improvement pays the difference in coins, while
 * HealthRecharger regains lives over time. A WasPlaying flag in the autosave marks a level in
 * progress. Each turn sets it, and a win, loss or exit clears it. If the flag is still set when
 * the mode is selected, a life is taken. OnSelect loads level data, then progress, then the
 * autosave, and LoadProgress depends on the level count.
 */
using System;
using com.evnetec.infra.core;
using com.evnetec.infra.file;
using com.evnetec.infra.health;
using com.evnetec.infra.persistence;
using com.evnetec.infra.util;
using com.evnetec.smartturns.achievements;
using com.evnetec.smartturns.core;
using com.evnetec.smartturns.core.data;
using com.evnetec.smartturns.data;
using com.evnetec.smartturns.level;
using com.evnetec.smartturns.mode.data;
using com.evnetec.smartturns.tutorial;
using UnityEngine;

namespace com.evnetec.smartturns.mode
{
	public class ClassicMode : MovesGameMode, IGameMode, IGameModeWithAutoSave, IGameModeWithProgression
	{
		/// <summary>
		/// Winning the level at this index unlocks challenge mode.
		/// </summary>
		public const int UnlockChallengeOnLevelIndex = 19;
		private const int MaxLives = 3;
		
		private readonly ClassicObjective _objective;
		public readonly HealthRecharger HealthRecharger;
		private LevelData[] _levelData;
		
		private readonly FilePersistence<ClassicModePlayerData> _progress = new FilePersistence<ClassicModePlayerData>();
		private readonly FilePersistence<ClassicAutoSaveData> _autoSave = new FilePersistence<ClassicAutoSaveData>();

		public ClassicMode(GameModes modeID) : base(modeID)
		{
			_objective = new ClassicObjective();

			HealthRecharger = new HealthRecharger(Game.Instance, PlayerHealth, 3600);
			PlayerHealth.Changed += OnHealthChanged;
		}

		public override bool HasNextLevel
		{
			// For example, with 30 levels, LevelID 29 has no next level.
			get { return LevelID + 1 < LevelCount; }
		}

		public override bool ExitLoseLife
		{
			// Leaving costs a life only if a turn was played in the current level.
			get { return _autoSave.Data.WasPlaying; }
		}

		public override bool IsAvailable
		{
			get { return true; }
		}

		public override int UnlockParameter
		{
			get { return 0; }
		}
		
		protected override IMovesObjective MovesObjective
		{
			get { return _objective; }
		}

		public override bool IsEligibleToWinALife
		{
			get { return false; }
		}

		public int CoinsEarned { get; private set; }

		public override void OnSelect()
		{
			// load stuff
			if (_levelData == null)
			{
				LoadLevelData();
			}

			if (_progress.Data == null)
			{
				LoadProgress();
			}

			if (_autoSave.Data == null)
			{
				LoadAutoSave();
			}

			// If the app was closed mid-level, the saved flag is still on, and one life is taken
			// and saved before the recharger is set up.
			if (_autoSave.Data.Valid && _autoSave.Data.WasPlaying)
			{
				// get one penalty, it happened since the player exited from the game after starting it
				_progress.Data.Lives--;
				_progress.Save();
			}

			HealthRecharger.Setup(_progress.Data.LastTimeEarnedLife, _progress.Data.Lives, MaxLives);
			// Setting up the health stamps the time as now: the recharger's is kept, so that a new visit or
			// a restart goes on with the countdown.
			_progress.Data.LastTimeEarnedLife = HealthRecharger.LastTimeEarnedLife;
			_progress.Save();
			// Cleared after the penalty, and saved, so the same interrupted level is not charged twice.
			_autoSave.Data.WasPlaying = false;
			_autoSave.Save();
		}

		/// <summary>
		/// Returning null means there is never a game to resume.
		/// </summary>
		public override InitializationData GameStart()
		{
			// classic mode doesn't support restart
			return null;
		}

		public override void LevelStart(int levelIndex, LevelData data, bool alreadyInitialized)
		{
			base.LevelStart(levelIndex, data, alreadyInitialized);
			
			if (levelIndex == 0)
			{
				Tutorial.Show<ClassicModeTutorialResolver>("classic");
			}
		}


		public override LevelData LevelDataForDifficulty(int difficulty)
		{
			// An index outside the array, such as -1 or the level count, gives null.
			return difficulty >= 0 && difficulty < _levelData.Length ? _levelData[difficulty] : null;
		}

		public override LevelFlowState OnTurn(int index, ulong data, bool backMove)
		{
			// The flag is set before the base class runs, so a turn that wins or loses has it
			// cleared again by LevelWin or LevelLose.
			_autoSave.Data.WasPlaying = true;
			return base.OnTurn(index, data, backMove);
		}

		protected override LevelFlowState LevelWin()
		{
			// Coins pay only the improvement. If the previous best was 1 and this win earns 3, the
			// payout is 2 coins and 3 is stored. Earning 2 afterwards pays 0 and keeps 3.
			var stars = StarsEarned;
			var progress = _progress.Data.Levels;
			
			// never played this level before
			if (LevelID >= progress.Length)
			{
				progress.Add(stars);
				CoinsEarned = stars;
			}

			// if this time got more stars than the last one
			else
			{
				var delta = stars - progress[LevelID];
				if (delta > 0)
				{
					CoinsEarned = delta;
					progress[LevelID] = stars;
				}
				else
				{
					CoinsEarned = 0;
				}
			}
			
			var game = Game.Instance;
			if (CoinsEarned > 0)
			{
				game.Wallet.Deposit(CoinsEarned);
			}
			
			_progress.Save();
			_autoSave.Data.WasPlaying = false;
			
			// unlocks challenge after playing the last tutorial level
			if (LevelID == UnlockChallengeOnLevelIndex)
			{
				game.Config.UnlockChallenge();
			}

			Achievements.ClassicLevelFinished(true, LevelID, CoinsEarned);
			
			return base.LevelWin();
		}

		protected override LevelFlowState LevelLose()
		{
			// The result of LoseLife is not used here, so a loss returns Lose whatever the
			// remaining lives.
			PlayerHealth.LoseLife();
			
			_autoSave.Data.WasPlaying = false;
			
			// CoinsEarned is not reset on a loss and still holds the value from the last win.
			Achievements.ClassicLevelFinished(false, LevelID, CoinsEarned);
			return LevelFlowState.Lose;
		}

		public override void LevelExit()
		{
			// Quitting mid-level costs a life and restarts the recharge clock from now.
			if (_autoSave.Data.WasPlaying)
			{
				PlayerHealth.LoseLife();
				_progress.Data.LastTimeEarnedLife = DateTime.UtcNow;
			}
			_autoSave.Data.WasPlaying = false;
			Tutorial.Hide();
		}

		public override void GameOver()
		{
			// A game over is handled the same way as an exit.
			LevelExit();
		}

		public int StarsEarned
		{
			get { return _objective.Stars; }
		}


		#region Data

		private void LoadLevelData()
		{
			var binary = new ResourcesBinaryFile<LevelDataList>();
			// A missing levels file throws, and the exception reaches OnSelect.
			if (!binary.Load("classic.levels"))
			{
				throw new Exception("Classic Mode: there is no levels file");
			}	
			_levelData = binary.Data.Levels;
		}

		/// <summary>
		/// Mirrors lives into progress. The recharge timestamp moves to now on a gain, or on the
		/// drop from full to one below full. With 3 maximum, going from 3 to 2 stamps the time, but
		/// going from 2 to 1 keeps the earlier stamp.
		/// </summary>
		private void OnHealthChanged(bool earned, int lives)
		{
			_progress.Data.Lives = lives;
			
			var last = PlayerHealth.MaxLives - 1;
			// if earned or if it was the max lives before the update
			if (earned || lives == last)
			{
				_progress.Data.LastTimeEarnedLife = DateTime.UtcNow;
			}

			_progress.Save();
		}

		public int LevelCount
		{
			get { return _levelData.Length; }
		}

		#region Progression

		private void LoadProgress()
		{
			// Must run after LoadLevelData, because the length check reads LevelCount.
			_progress.Load("mode.classic.progress");
			// sync progress file with data file, in case there are levels added
			if (_progress.Data.Levels.Length > LevelCount)
			{
				// Entries beyond the current number of levels are cut by setting Length to
				// LevelCount.
				_progress.Data.Levels.Length = LevelCount;
			}
		}

		public Int2Array LevelProgression
		{
			get { return _progress.Data.Levels; }
		}

		#endregion
		
		#region Auto save

		private void LoadAutoSave()
		{
			_autoSave.Load("mode.classic.autosave");
		}

		/// <summary>
		/// Marks the autosave as restorable. If a level is in progress, the recharge time is
		/// stamped as now before progress is written.
		/// </summary>
		public void Save()
		{
			_autoSave.Data.Valid = true;
			_autoSave.Save();
			if (_autoSave.Data.WasPlaying)
			{
				_progress.Data.LastTimeEarnedLife = DateTime.UtcNow;
			}
			_progress.Save();
		}

		public void Clear()
		{
			_autoSave.Data.Valid = false;
			_autoSave.Save();
		}
		#endregion
		
		/// <summary>
		/// Persisted player record holding lives, the time a life was last earned, and best stars
		/// per level index.
		/// </summary>
		[Serializable]
		public class ClassicModePlayerData
		{
			public int Lives;
			public DateTime LastTimeEarnedLife;
			public Int2Array Levels = new Int2Array();
		}

		#endregion
	}
}
