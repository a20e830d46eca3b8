/*
 * Base for move-limited modes. It holds identity, health, and the current level index and data,
 * and drives each turn through the IMovesObjective a subclass supplies. OnTurn counts the move,
 * compares the player's grid with the target, and hands off to LevelWin or LevelLose, which
 * subclasses override to update their own saves. LevelStart must run first so LevelData is set.
 */
using com.evnetec.smartturns.core;
using com.evnetec.smartturns.core.data;
using com.evnetec.smartturns.data;
using com.evnetec.smartturns.level;

namespace com.evnetec.smartturns.mode
{
	public abstract class MovesGameMode : IGameMode
	{
		public GameModes ID { get; private set; }
		public int Index { get; private set; }
		public string Name { get; protected set; }
		public IObjective Objective { get { return MovesObjective; } }
		public PlayerHealth PlayerHealth { get; private set; }
		public bool HasAutoSave { get { return true; } }

		protected MovesGameMode(GameModes modeID)
		{
			ID = modeID;
			// Index is the numeric value of the mode enum.
			Index = (int)modeID;
			Name = modeID.ToString();
			PlayerHealth = new PlayerHealth();
		}

		protected int LevelID;
		protected LevelData LevelData;

		protected abstract IMovesObjective MovesObjective { get; }

		public abstract bool HasNextLevel { get; }
		public abstract bool ExitLoseLife { get; }
		public abstract bool IsAvailable { get; }
		public abstract int UnlockParameter { get; }
		public abstract bool IsEligibleToWinALife { get; }
		
		public abstract LevelData LevelDataForDifficulty(int difficulty);

		public abstract void OnSelect();
		
		public abstract InitializationData GameStart();

		public virtual void LevelStart(int levelIndex, LevelData data, bool alreadyInitialized)
		{
			LevelID = levelIndex;
			LevelData = data;
			if (!alreadyInitialized)
			{
				// Both arguments are the level's move count. ChallengeObjective reads the first as
				// moves left, while ClassicObjective ignores it and uses the second as par. A
				// restored level keeps the objective state GameStart set up.
				MovesObjective.Setup(data.MovesCount, data.MovesCount);
			}
		}
		
		public virtual LevelFlowState OnTurn(int index, ulong data, bool backMove)
		{
			// An undo only adjusts the move count and never ends the level.
			if (backMove)
			{
				MovesObjective.BackMove();
				return LevelFlowState.Playing;
			}

			MovesObjective.PlayerMove();
			// The win check comes before the loss check, so matching the target with the last move
			// wins even when the moves then count as lost.
			if (data == LevelData.TargetGridData)
			{	
				return LevelWin();
			}

			return MovesObjective.IsLost ? LevelLose() : LevelFlowState.Playing;
		}

		protected virtual LevelFlowState LevelWin()
		{
			return LevelFlowState.Winning;
		}

		protected abstract LevelFlowState LevelLose();

		public abstract void GameOver();
		public abstract void LevelExit();
	}
}
