using System.Collections;
using UnityEngine;

namespace com.evnetec.infra.ui.pagination
{
    /// <summary>
    /// Shows the items a page at a time in the Items slots; slots past the item count are hidden.
    /// CurrentItem is the absolute index of the selected item.
    /// </summary>
    public abstract class MultipageContent<T> : MonoBehaviour where T : Component
    {
        public T[] Items;

        private int _page;

        public int CurrentItem { get; protected set; }

        protected abstract int  GetItemCount();
        protected abstract int  GetStartItem();
        protected abstract void OnChangeItem( T button, int itemIndex );
        /// <summary>
        /// Gets the selected item's slot, or null when the selected item is on another page.
        /// </summary>
        protected abstract void OnChangePage( T selectedButton );
        protected abstract void InitItem( T button, int index );

        protected virtual void Awake()
        {
            for( var i = 0; i < Items.Length; i++ )
                InitItem( Items[ i ], i );
        }

        /// <summary>
        /// CurrentItem is set at once; the first page is drawn a frame later, after the subclasses'
        /// own Start.
        /// </summary>
        protected virtual void Start()
        {
            CurrentItem = GetStartItem();
            _page       = Mathf.Min( CurrentItem, GetItemCount() - 1 ) / Items.Length;
            StartCoroutine( DrawNextFrame() );
        }

        private IEnumerator DrawNextFrame()
        {
            yield return null;
            Draw();
        }

        public void NextPage()
        {
            if( ( _page + 1 ) * Items.Length >= GetItemCount() ) return;
            _page++;
            Draw();
        }

        public void PreviousPage()
        {
            if( _page == 0 ) return;
            _page--;
            Draw();
        }

        public virtual void SelectItemIndex( int index )
        {
            CurrentItem = _page * Items.Length + index;
            Draw();
        }

        private void Draw()
        {
            var count    = GetItemCount();
            T   selected = null;
            for( var i = 0; i < Items.Length; i++ )
            {
                var item  = _page * Items.Length + i;
                var shown = item < count;
                Items[ i ].gameObject.SetActive( shown );
                if( !shown ) continue;

                OnChangeItem( Items[ i ], item );
                if( item == CurrentItem ) selected = Items[ i ];
            }
            OnChangePage( selected );
        }
    }
}
