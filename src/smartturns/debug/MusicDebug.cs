/*
 * Debug overlay that draws one IMGUI button per configured music id, all in a row. Clicking a
 * button plays that track.
 */
using com.evnetec.infra.core;
using com.evnetec.smartturns.core;
using UnityEngine;

namespace com.evnetec.smartturns.debug
{
	public class MusicDebug : MonoBehaviour 
	{
		public string[] Musics;
	
		private void OnGUI()
		{
			var i = 0;
			var rect = new Rect(10, 10, 100, 50);
			foreach (var music in Musics)
			{
				// Each button is 100 wide with a 10 gap, so button i starts at x = 10 + 110·i: 10,
				// 120, 230, and so on.
				rect.x = 10 + (rect.width + 10) * i;
				if (GUI.Button(rect, music))
				{
					SetMusic(music);
				}
				i++;
			}
		}

		private void SetMusic(string id)
		{
			Flipflop.Music.Play(id);
		}
	}
}
