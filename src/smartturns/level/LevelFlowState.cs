/*
 * Enumerates level flow states, the type IGameMode.OnTurn returns.
 */
using com.evnetec.smartturns.data;

namespace com.evnetec.smartturns.level
{
    public enum LevelFlowState
    {
        Playing, Winning, Won, Lose, GameOver
    }
}
