/*
 * Keeps the best score as an integer persisted under "progress". Saving a score that beats it
 * updates the value, reports it to the Social leaderboard, and writes it back to the file.
 */
using com.evnetec.infra.persistence;
using com.evnetec.smartturns.achievements;
using UnityEngine;
using UnityEngine.SocialPlatforms;

namespace com.evnetec.smartturns.core.player
{
	public class PlayerProgress
	{
		private readonly FilePersistence<int> _persistence = new FilePersistence<int>();

		public int HighScore { get; private set; }
		public bool IsNewRecord { get; private set; }

		public void Load()
		{
			_persistence.Load("progress");
			HighScore = _persistence.Data;
			IsNewRecord = false;
		}

		public void Save(int score)
		{
			// Only a strictly higher score counts. With a best of 5, Save(5) leaves IsNewRecord
			// false and skips the report and the write.
			IsNewRecord = score > HighScore;
			if (!IsNewRecord)
			{
				return;
			}

			HighScore = score;
			Social.ReportScore(HighScore, "LEADERBOARD_ID_PLACEHOLDER", null);
			
			_persistence.Data = HighScore;
			_persistence.Save();
		}
	}
}
