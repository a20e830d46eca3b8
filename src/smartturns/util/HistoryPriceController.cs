namespace com.evnetec.smartturns.util
{
    /// <summary>
    /// Price of taking a move back: the first undo of a game is free; after it, each undo in a
    /// level costs UndoPrice coins times its number in that level (5, 10, 15...), and a video may
    /// be watched instead.
    /// </summary>
    public class HistoryPriceController
    {
        private const int UndoPrice = 5;

        public int GameBackCount  { get; private set; }
        public int LevelBackCount { get; private set; }

        public int Price
        {
            get { return GameBackCount == 0 ? 0 : UndoPrice * ( LevelBackCount + 1 ); }
        }

        public bool AllowAd
        {
            get { return Price > 0; }
        }

        public void Setup( int gameBackCount, int levelBackCount )
        {
            GameBackCount  = gameBackCount;
            LevelBackCount = levelBackCount;
        }

        public void Reset()
        {
            LevelBackCount = 0;
        }

        public void Back()
        {
            GameBackCount++;
            LevelBackCount++;
        }
    }
}
