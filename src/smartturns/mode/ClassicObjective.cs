using System;
using UnityEngine;

namespace com.evnetec.smartturns.mode
{
	/// <summary>
	/// Counts moves up from zero; the level is lost when they reach par plus four.
	/// </summary>
	public class ClassicObjective : IMovesObjective
	{
		public bool IsLost { get { return Moves >= MaxMoves; } }
		
		public int Moves
		{
			get { return _moves; }
			private set
			{
				_moves = value;
				if (null != MovesChanged)
				{
					MovesChanged(Moves);
				}
			}
		}

		// What number of moves or under your game will be complete. 
		public int ParMoves { get; private set; }

		// Par moves plus four; the level is lost once the moves reach it
		public int MaxMoves { get; set; }

		// Stars are awarded at the end of the game depending on how many of the moves you have 
		// remaining the closer to the end you are the fewer stars you get. 
		public int Stars
		{
			get
			{
				if (_starsEarned == -1)
				{
					// Cached on first read per level. Each two moves over par lose a star: par
					// gives 3, par+1 or +2 gives 2, par+3 or +4 gives 1. Under par gives more than
					// 3.
					_starsEarned = 3 - Mathf.CeilToInt((Moves - ParMoves) / 2f);
				}
				return _starsEarned;
			}
		}

		// Kind of a hint of what the next star is
		public int NextStarMilestone
		{
			get
			{
				var delta = Moves - ParMoves;
				
				// if it's all on par
				if (delta < 0)
				{
					return ParMoves;
				}
				
				// if there's one more move to go, it's no use to show the number before the last one
				// otherwise it should return the max moves of the level
				return delta <= 1 ? ParMoves + 2 : MaxMoves;
			}
		}

		public event Action<int> MovesChanged;

		private int _moves;
		private int _starsEarned;

		public void Setup(int moves, int maxMoves)
		{
			Moves = 0;
			ParMoves = maxMoves;
			// max moves is par moves + 4
			MaxMoves = maxMoves + 4;
			_starsEarned = -1;
		}
		
		public void PlayerMove()
		{
			Moves++;
		}

		public void BackMove()
		{
			// ignore
		}
	}
}
