/*
 * Carries the level index, level data and player grid needed to resume a level.
 */
using com.evnetec.smartturns.core.data;
using UnityEngine;

namespace com.evnetec.smartturns.data
{
	public class InitializationData
	{
		public int LevelID;
		public ulong PlayerGrid;
		public LevelData LevelData;
	}
}
