/*
 * Runs the endless challenge mode, whose levels come from a generator by index. It keeps lives, an
 * undo history with a price controller and a persisted high score. Each level event mirrors its
 * state into an autosave record, so GameStart can rebuild an interrupted run. OnSelect must load
 * that record before GameStart or any turn reads AutoSave. A game over pays coins equal to the
 * level index reached and submits the same number as the score.
 */
using System;
using com.evnetec.infra.persistence;
using com.evnetec.smartturns.achievements;
using com.evnetec.smartturns.core;
using com.evnetec.smartturns.core.data;
using com.evnetec.smartturns.core.player;
using com.evnetec.smartturns.data;
using com.evnetec.smartturns.level;
using com.evnetec.smartturns.mode.data;
using com.evnetec.smartturns.tutorial;
using com.evnetec.smartturns.util;

namespace com.evnetec.smartturns.mode
{
	public class ChallengeMode : MovesGameMode, IGameMode, IGameModeWithAutoSave, 
		IGameModeWithFinalReward, IGameModeWithHighScore, IGameModeWithHistory
	{
		/// <summary>
		/// A life can be won on each level whose index plus one is a multiple of 5, so indices 4,
		/// 9, 14 and so on.
		/// </summary>
		private const int LevelsToEarnALife = 5;
		private const int MaxLives = 3;

		private Level _level;
		private readonly ChallengeObjective _objective;
		
		private readonly FilePersistence<ChallengeAutoSaveData> _autoSave = new FilePersistence<ChallengeAutoSaveData>();
		public readonly PlayerProgress Progress = new PlayerProgress();

		#region Mode metadata

		public ChallengeMode(GameModes modeID) : base(modeID)
		{
			Progress.Load();
			History = new History(5);
			HistoryPrice = new HistoryPriceController();
			
			_objective = new ChallengeObjective();
			// Every change to the remaining moves is copied into the autosave, which depends on
			// OnSelect having loaded it.
			_objective.MovesChanged += OnMovesChanged;
			
			PlayerHealth.Changed += OnPlayerHealthChanged;
		}

		public override bool HasNextLevel
		{
			get { return true; }
		}

		public override bool ExitLoseLife
		{
			get { return false; }
		}

		public override bool IsAvailable
		{
			get { return Game.Instance.Config.Data.ChallengeAvailable; }
		}

		public override int UnlockParameter
		{
			get { return 20; }
		}

		protected override IMovesObjective MovesObjective
		{
			get { return _objective; }
		}

		public override bool IsEligibleToWinALife
		{
			// For example, with 2 of 3 lives at LevelID 9, (9 + 1) % 5 == 0 holds, so the level is
			// eligible. With full lives it never is.
			get { return PlayerHealth.Lives < PlayerHealth.MaxLives && (LevelID + 1) % LevelsToEarnALife == 0; }
		}

		private void OnMovesChanged(int movesLeft)
		{
			AutoSave.MovesLeft = movesLeft;
		}

		private void OnPlayerHealthChanged(bool earn, int total)
		{
			AutoSave.Lives = total;
		}

		#endregion


		#region Level flow

		public override LevelData LevelDataForDifficulty(int difficulty)
		{
			// The difficulty passed in is the level index, so the same index gives whatever level
			// the generator produces for it.
			return LevelGenerator.GenerateLevel(difficulty);
		}

		#region Game Mode overrides

		public override void OnSelect()
		{
			// Generator data is reloaded on every selection, but the autosave is read from disk
			// only the first time.
			LevelGenerator.LoadData("challenge.levels");
			
			// initialization
			if (AutoSave == null)
			{
				_autoSave.Load("mode.challenge.autosave");
			}

			_level = Game.Instance.Level;
		}

		public override InitializationData GameStart()
		{
			var autosave = AutoSave;
			// A missing, invalid or level-zero save starts a fresh run with full lives, zeroed
			// undo counters and cleared achievement flags. Returning null tells the caller there
			// is nothing to restore.
			if (!autosave.Valid || autosave.LevelID == 0)
			{
				HistoryPrice.Setup(0, 0);
				PlayerHealth.Setup(MaxLives);
				Achievements.PerfectoLost = Achievements.RegretNothingLost = autosave.PerfectoLost = autosave.RegretNothingLost = false;
				return null;
			}
			
			// fix in case something wrong happened with serialization
			if (autosave.LevelData == null)
			{
				// The level is regenerated from its index, and the grid and moves restart at that
				// level's initial values.
				var levelData = LevelDataForDifficulty(autosave.LevelID);
				autosave.LevelData = levelData;
				autosave.PlayerGrid = levelData.PlayerGridData;
				autosave.MovesLeft = levelData.MovesCount;
			}

			// restore data
			LevelID = autosave.LevelID;
			PlayerHealth.Setup(autosave.Lives, MaxLives);
			// A stored count of 0 makes the objective start at the full allowance.
			_objective.Setup(autosave.MovesLeft, autosave.LevelData.MovesCount);
			History.Setup(autosave.History, autosave.HistoryIndex);
			HistoryPrice.Setup(autosave.GameBackCount, autosave.LevelBackCount);
			Achievements.PerfectoLost = autosave.PerfectoLost;
			Achievements.RegretNothingLost = autosave.RegretNothingLost;

			return new InitializationData
			{
				LevelID = autosave.LevelID,
				LevelData = autosave.LevelData,
				PlayerGrid = autosave.PlayerGrid
			};
		}

		public override void LevelStart(int levelIndex, LevelData data, bool alreadyInitialized)
		{
			// The base class records the index and data, and sets up moves only for a level that
			// is not being restored.
			base.LevelStart(levelIndex, data, alreadyInitialized);

			// update the autosave data (if this starts from a loaded game, it should be the same)
			var autosave = AutoSave;
			// A restore keeps the saved grid; a new level starts from its own.
			if (!alreadyInitialized)
				autosave.PlayerGrid = data.PlayerGridData;
			autosave.LevelID = levelIndex;
			autosave.LevelData = data;
			
			// if it was restored, don't do the following, because they may mess up the history
			if (alreadyInitialized)
			{
				return;
			}

			// A new level resets the undo price and history and copies their fresh values into the
			// autosave, so a later restore matches.
			HistoryPrice.Reset();
			History.Reset(0);
			autosave.History = History.Content;
			autosave.HistoryIndex = 0;
			autosave.LevelBackCount = HistoryPrice.LevelBackCount;
			autosave.GameBackCount = HistoryPrice.GameBackCount;

			// show tutorial in the beginning
			if (levelIndex == 0)
			{
				// The tutorial is shown only on the first level.
				Tutorial.Show("challenge");
			}
		}

		public override void LevelExit()
		{
			Tutorial.Hide();
		}

		public override void GameOver()
		{
			// For example, losing at level index 12 deposits 12 coins and submits 12 as the score.
			LastCoinWonAmount = LevelID;
			Game.Instance.Wallet.Deposit(LastCoinWonAmount);
			Progress.Save(LevelID);
		}

		public int LastCoinWonAmount { get; private set; }

		/// <summary>
		/// Called after GameOver. The first call adds the same amount again, for a total of twice
		/// the original, and returns the doubled figure. Zeroing the amount makes any later call
		/// deposit nothing and return 0.
		/// </summary>
		public int DoubleCoinWonAmount()
		{
			// already deposited, depositing again is equal to add double
			Game.Instance.Wallet.Deposit(LastCoinWonAmount);
			var amount = LastCoinWonAmount * 2;
			LastCoinWonAmount = 0;
			return amount;
		}

		public override LevelFlowState OnTurn(int index, ulong data, bool backMove)
		{
			// The base class counts the move and decides between win, loss and still playing
			// before the history is updated.
			var flow = base.OnTurn(index, data, backMove);

			var autosave = AutoSave;
			// On a back move HistoryBack has already popped the history and charged the price, so
			// only its resulting state is copied.
			if (backMove)
			{
				autosave.History = History.Content;
				autosave.HistoryIndex = History.Index;
				autosave.GameBackCount = HistoryPrice.GameBackCount;
				autosave.LevelBackCount = HistoryPrice.LevelBackCount;
			}
			else
			{
				History.Push(index);
				autosave.History = History.Content;
				autosave.HistoryIndex = History.Index;
			}
			
			// Grid and moves are saved only while playing. On a win or loss, LevelWin or LevelLose
			// has already written the autosave.
			if (flow == LevelFlowState.Playing)
			{
				autosave.PlayerGrid = _level.PlayerGridModel.Data;
				autosave.MovesLeft = _objective.Moves;
			}

			return flow;
		}
		
		protected override LevelFlowState LevelWin()
		{
			// The autosave points at the next index with no level data, so a restore takes the
			// regeneration branch in GameStart. LevelBackCount resets, while GameBackCount carries
			// over to the next level.
			var autosave = AutoSave;
			autosave.LevelData = null;
			autosave.LevelID = LevelID + 1;
			autosave.HistoryIndex = 0;
			autosave.History = null;
			autosave.LevelBackCount = 0;
			
			Achievements.ChallengeLevelFinished(true, LevelID);

			return base.LevelWin();
		}

		protected override LevelFlowState LevelLose()
		{
			// When LoseLife returns true, the same level restarts from its initial grid and moves,
			// and the Perfecto achievement is marked lost. Otherwise the run ends with GameOver.
			if (PlayerHealth.LoseLife())
			{
				var autosave = AutoSave;
				autosave.PlayerGrid = LevelData.PlayerGridData;
				autosave.MovesLeft = LevelData.MovesCount;
				autosave.HistoryIndex = 0;
				autosave.History = null;
				AutoSave.PerfectoLost = Achievements.PerfectoLost = true;
				Achievements.ChallengeLevelFinished(false, LevelID);
				return LevelFlowState.Lose;
			}

			return LevelFlowState.GameOver;
		}

		#endregion

		#endregion
		

		#region Auto save

		public ChallengeAutoSaveData AutoSave
		{
			get { return _autoSave.Data; }
		}

		public void Save()
		{
			// A run with no lives left is saved as invalid, so GameStart starts fresh instead of
			// restoring it.
			_autoSave.Data.Valid = PlayerHealth.IsAlive;
			_autoSave.Save();
		}

		public void Clear()
		{
			_autoSave.Data.Valid = false;
			_autoSave.Save();
		}
		#endregion

		
		#region History

		public History History { get; private set; }
		public HistoryPriceController HistoryPrice { get; private set; }
		
		/// <summary>
		/// Returns the popped move index, or -1 when Pop gives a negative value. In that case
		/// nothing is charged and the Regret Nothing achievement is kept.
		/// </summary>
		public int HistoryBack()
		{
			var index = History.Pop();
			if (index < 0)
			{
				return -1;
			}
			// Any successful undo marks that achievement lost, both in memory and in the autosave.
			AutoSave.RegretNothingLost = Achievements.RegretNothingLost = true;
			HistoryPrice.Back();
			return index;
		}

		#endregion


		public int HighScore
		{
			get { return Progress.HighScore; }
		}

		public bool IsNewRecord
		{
			get { return Progress.IsNewRecord; }
		}
	}
}
