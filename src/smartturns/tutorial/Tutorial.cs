/*
 * Gives game code static Show and Hide calls that forward to the single live tutorial object. That
 * object reads and records per-tutorial completion through the game config. A second instance
 * destroys its own game object in Awake, and the config is read only in Start.
 */
using com.evnetec.infra.tutorial;
using com.evnetec.infra.ui.bubble;
using com.evnetec.smartturns.core;
using UnityEngine;

namespace com.evnetec.smartturns.tutorial
{
	public class Tutorial : AbstractTutorial {
		#region Statics
		private static Tutorial Instance { get; set; }

		public static bool Show(string id)
		{
			return Instance.Open(id);
		}
		
		public static bool Show(string id, BubblePopupData[] pagesData) {
			return Instance.Open(id, pagesData);
		}
		
		public static bool Show<T>(string id) where T : IBubbleResolver, new()
		{
			return Instance.Open<T>(id);
		}
		
		public static bool Show<T>(string id, BubblePopupData[] pagesData) where T : IBubbleResolver, new()
		{
			return Instance.Open<T>(id, pagesData);
		}
		
		public static void Hide() {
			Instance.Close();
		}
		#endregion
		
		Config _config;

		public override bool HasTutorial(int index)
		{
			// Tests bit number index of the InlineTutorials flags, so index 2 checks mask 4. A
			// clear bit returns true.
			return (((int)_config.InlineTutorials & (1 << index)) == 0);
		}
		
		void Awake()
		{
			// Singleton
			if (Instance != null) {
				Destroy(gameObject);
				return;
			}
			Instance = this;
		}

		void Start()
		{
			_config = Game.Instance.Config;
		}

		protected override void SetTutorialDone(int index)
		{
			_config.SetTutorialDone(index);
		}
	}
}
