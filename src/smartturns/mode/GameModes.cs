/*
 * Defines the game mode contract and optional capability interfaces that a mode can also
 * implement: high score, auto-save, level progression, final coin reward and move history.
 * IGameMode exposes a mode's identity, objective, player health and availability flags. It also
 * declares hooks for selection, game start, level start and exit, game over, and each turn.
 * GameStart returns InitializationData, and OnTurn returns a LevelFlowState.
 */
using com.evnetec.infra.health;
using com.evnetec.infra.util;
using com.evnetec.smartturns.core;
using com.evnetec.smartturns.core.data;
using com.evnetec.smartturns.data;
using com.evnetec.smartturns.level;
using com.evnetec.smartturns.util;

namespace com.evnetec.smartturns.mode
{
    public enum GameModes
    {
        Challenge, Classic
    }
    
    public interface IGameMode
    {
        GameModes ID { get; }
        int Index { get; }
        string Name { get; }
        IObjective Objective { get; }
        PlayerHealth PlayerHealth { get; }
        bool HasAutoSave { get; }
        bool IsEligibleToWinALife { get; }
        bool HasNextLevel { get; }
        bool ExitLoseLife { get; }
        bool IsAvailable { get; }
        int UnlockParameter { get; }
        
        void OnSelect();
        InitializationData GameStart();
        void LevelStart(int levelIndex, LevelData data, bool alreadyInitialized);
        void LevelExit();
        void GameOver();
        /// <summary>
        /// Takes the turn index, a ulong payload and a flag marking a back move, and returns a
        /// LevelFlowState.
        /// </summary>
        LevelFlowState OnTurn(int index, ulong data, bool backMove);

        LevelData LevelDataForDifficulty(int difficulty);
    }

    public interface IGameModeWithHighScore : IGameMode
    {
        int HighScore { get; }
        bool IsNewRecord { get; }
    }

    public interface IGameModeWithAutoSave : IGameMode
    {
        void Save();
        void Clear();
    }

    /// <summary>
    /// Exposes a level count and the level progression as an Int2Array.
    /// </summary>
    public interface IGameModeWithProgression : IGameMode
    {
        int LevelCount { get; }
        Int2Array LevelProgression { get; }
    }

    public interface IGameModeWithFinalReward : IGameMode
    {
        int LastCoinWonAmount { get; }
        int DoubleCoinWonAmount();
    }

    /// <summary>
    /// Extends a mode with a History, a HistoryPriceController, and HistoryBack, which returns an
    /// int.
    /// </summary>
    public interface IGameModeWithHistory : IGameMode
    {
        History History { get; }
        HistoryPriceController HistoryPrice { get; }
        int HistoryBack();
    }
}
