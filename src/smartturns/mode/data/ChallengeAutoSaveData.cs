/*
 * Challenge snapshot with enough state to resume a level mid-way, including its moves, grid, undo
 * history, undo counters and achievement flags.
 */
using com.evnetec.smartturns.core.data;

namespace com.evnetec.smartturns.mode.data
{
	[System.Serializable]
	public class ChallengeAutoSaveData : AutoSaveData
	{
		public int LevelID;
		public int Lives;
		public LevelData LevelData;
		public int MovesLeft;
		public ulong PlayerGrid;
		public int[] History;
		public int HistoryIndex;
		public int GameBackCount;
		public int LevelBackCount;
		public bool PerfectoLost;
		public bool RegretNothingLost;
	}
}
