/*
 * Fills a paged list of level buttons from the current mode's level progression, which holds one
 * star count per completed level. Paging starts at the first uncompleted level. Selecting a level
 * reports its index, and whether the player is alive, through ItemSelected.
 */
using System;
using com.evnetec.infra.localization;
using com.evnetec.infra.util;
using com.evnetec.infra.ui.pagination;
using com.evnetec.smartturns.mode;
using UnityEngine;

namespace com.evnetec.smartturns.ui.component
{
	public class LevelListPanel : MultipageContent<LevelSelectionItem>
	{
		public Action<int, bool> ItemSelected;

		IGameModeWithProgression _mode;
		Int2Array _progression;

		protected override int GetItemCount()
		{
			return _mode.LevelCount;
		}

		protected override int GetStartItem()
		{
			return _progression.Length;
		}

		protected override void Awake()
		{
			_mode = core.Game.Instance.Mode as IGameModeWithProgression;
			if (_mode == null) {
				Debug.LogError("Trying to instantiate LevelListPanel in a non-Classic Mode.");
				Destroy(gameObject);
				return;
			}
			_progression = _mode.LevelProgression;
			base.Awake();
		}

		protected override void OnChangeItem(LevelSelectionItem button, int itemIndex)
		{
			// Completed levels show their stars, the level right after them shows 0 stars and
			// stays playable, and later levels get -1 and are locked. With 3 completed levels,
			// index 3 gets 0 and index 4 gets -1.
			var starsEarned = 0;
			if (itemIndex < _progression.Length) {
				starsEarned = _progression[itemIndex];
			} else if (itemIndex > _progression.Length) {
				starsEarned = -1;
			}
			button.Setup(itemIndex, starsEarned);
		}
		
		protected override void OnChangePage(LevelSelectionItem selectedButton) { }

		protected override void InitItem(LevelSelectionItem button, int index)
		{
			button.Button.onClick.AddListener(() => SelectItemIndex(index));
		}

		public override void SelectItemIndex(int index)
		{
			base.SelectItemIndex(index);
			if (ItemSelected != null) {
				ItemSelected(CurrentItem, _mode.PlayerHealth.IsAlive);	
			}
		}
	}
}
