/*
 * Base for persisted mode snapshots. Valid says whether the snapshot may be restored.
 */
using System;

namespace com.evnetec.smartturns.mode.data
{
	[Serializable]
	public class AutoSaveData
	{
		public bool Valid;
	}
}
