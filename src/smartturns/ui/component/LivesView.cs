/*
 * Shows the player's lives as icons out of MaxLives. It polls health each frame and animates the
 * icons only when the life count changes.
 */
using com.evnetec.smartturns.core;
using UnityEngine;
using UnityEngine.UI;

namespace com.evnetec.smartturns.ui.component
{
	public class LivesView : AnimatedIconsPanel
	{
		PlayerHealth _health;
		int _lives;
		
		void Start()
		{
			_health = core.Game.Instance.Mode.PlayerHealth;
			_lives = _health.Lives;
			Setup(_health.MaxLives, _lives);
		}

		void Update()
		{
			if (_lives == _health.Lives) return;
			_lives = _health.Lives;
			SetValue(_lives, true);
		}
	}
}
