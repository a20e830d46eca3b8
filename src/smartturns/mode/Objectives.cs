/*
 * Declares the lost check every objective exposes, and a move-count objective with a MovesChanged
 * event, setup from current and maximum moves, and forward and back moves.
 */
using System;

namespace com.evnetec.smartturns.mode
{
    public interface IObjective
    {
        bool IsLost { get; }
    }

    public interface IMovesObjective : IObjective
    {
        event Action<int> MovesChanged;
        
        int Moves { get; }
        void Setup(int moves, int maxMoves);
        void PlayerMove();
        void BackMove();
    }
}
