namespace com.evnetec.smartturns.util
{
    /// <summary>
    /// The last moves of a level, newest at Index - 1; past the capacity the oldest is dropped.
    /// </summary>
    public class History
    {
        public int[] Content { get; private set; }
        public int   Index   { get; private set; }

        public History( int capacity )
        {
            Content = new int[ capacity ];
        }

        public void Push( int move )
        {
            if( Index == Content.Length )
            {
                System.Array.Copy( Content, 1, Content, 0, Content.Length - 1 );
                Index--;
            }
            Content[ Index++ ] = move;
        }

        /// <summary>
        /// The newest move, or -1 when there is none.
        /// </summary>
        public int Pop()
        {
            return Index == 0 ? -1 : Content[ --Index ];
        }

        public void Reset( int index )
        {
            Index = index;
        }

        /// <summary>
        /// A null content keeps an empty history of the same capacity.
        /// </summary>
        public void Setup( int[] content, int index )
        {
            Content = content ?? new int[ Content.Length ];
            Index   = content == null ? 0 : index;
        }
    }
}
