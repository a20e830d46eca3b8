/*
 * Counts moves down from the level's allowance. Each player move spends one, each undo gives one
 * back up to the maximum, and the level is lost at zero or below. Every change raises
 * MovesChanged.
 */
using System;
using UnityEngine;

namespace com.evnetec.smartturns.mode
{
	public class ChallengeObjective : IMovesObjective
	{
		public bool IsLost { get { return Moves <= 0; } }
		
		public int Moves
		{
			get { return _moves; }
			private set
			{
				_moves = value;
				if (MovesChanged != null)
				{
					MovesChanged(Moves);
				}
			}
		}

		private int _moves;
		private int _maxMoves;
		
		public event Action<int> MovesChanged;

		public void Setup(int moves, int maxMoves)
		{
			// For example, with a maximum of 10, Setup(0, 10) gives 10, Setup(12, 10) gives 10 and
			// Setup(4, 10) gives 4. The event fires before _maxMoves is updated.
			Moves = moves == 0 ? maxMoves : Mathf.Min(moves, maxMoves);
			_maxMoves = maxMoves;
		}

		public void PlayerMove()
		{
			Moves--;
		}

		public void BackMove()
		{
			// An undo at the full allowance adds nothing.
			if (Moves < _maxMoves)
				Moves++;
		}
	}
}
