/*
 * Holds string constants that name game states; note that the game-over value contains a space.
 */
using UnityEngine;

namespace com.evnetec.smartturns.core
{
	public static class StateNames
	{
		public const string Play   = "play";
		public const string Exit   = "exit";
		public const string Win    = "win";
		public const string Lose   = "lose";
		public const string GameOver = "game over";
		public const string Reset  = "reset";
	}
}
