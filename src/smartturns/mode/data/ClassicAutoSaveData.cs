/*
 * Classic snapshot that records only whether a level was left unfinished.
 */
namespace com.evnetec.smartturns.mode.data
{
	[System.Serializable]
	public class ClassicAutoSaveData : AutoSaveData
	{
		public bool WasPlaying;
	}
}
