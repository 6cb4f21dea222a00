/*
 * Presents the rows of a VListView as a read-only list of bindable row objects. The indexer builds
 * each ListViewBindItem on its first request from the view's item at that position and caches it
 * by position, so later reads and IndexOf see the same instance. Count is asked of the view on
 * every read, and the members that would change the list leave it as it is. Enumeration wraps the
 * view's own enumerator and builds a fresh row for each Current read. A row fixes its thumbnails
 * and column widths when built, but reads text, colours, fonts and visibility from its VListItem
 * on every get.
 */
using Synotec.Mobile;
using System;
using System.Collections;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Imaging;

namespace Synotec.Mobile.UI
{
    public class ListViewBindSource : IList<ListViewBindSource.ListViewBindItem>, IDisposable
    {
        /// <summary>
        /// The view that supplies the item count, the item at a position (GetItemFn) and the
        /// enumerator this list wraps.
        /// </summary>
        private VListView mList;

        /// <summary>
        /// Rows already built, by position, so a row is made from its VListItem once.
        /// </summary>
        private ConcurrentDictionary<int, ListViewBindItem> mItems = new ConcurrentDictionary<int, ListViewBindItem>();

        public ListViewBindSource(VListView vListView)
        {
            mList = vListView;
        }

        #region IList

        public void Add(ListViewBindItem value)
        {
        }

        public void Clear()
        {
        }

        public bool Contains(ListViewBindItem value)
        {
            // Goes through IndexOf, so only the exact row instance cached for its position counts
            // as contained.
            return IndexOf(value) != -1;
        }

        /// <summary>
        /// A row's position, or -1 for a row that is not one of this list's.
        /// </summary>
        public int IndexOf(ListViewBindItem value)
        {
            ListViewBindItem item;
            // Matches by reference, not by content. If this[3] was read earlier, that cached row
            // gives 3. A different ListViewBindItem that also has Index 3 gives -1, because the
            // cached object is another instance.
            return value != null && mItems.TryGetValue(value.Index, out item) && item == value ? value.Index : -1;
        }

        public void Insert(int index, ListViewBindItem value)
        {
        }

        /// <summary>
        /// Size and content follow the view, so list callers are told not to add, insert or remove.
        /// </summary>
        public bool IsFixedSize
        {
            get { return true; }
        }

        public bool IsReadOnly
        {
            get { return true; }
        }

        public bool Remove(ListViewBindItem value)
        {
            return false;
        }

        public void RemoveAt(int index)
        {
        }

        public ListViewBindItem this[int index]
        {
            get
            {
                // The first read of this[5] calls GetItemFn(5) and stores the row. Every later
                // read of position 5 returns that same object. Under concurrent first reads,
                // GetOrAdd may run the factory more than once but stores only one of the results.
                return mItems.GetOrAdd(index, i => new ListViewBindItem(mList.GetItemFn(i), i));
            }
            set
            {
            }
        }

        #endregion

        #region ICollection

        public void CopyTo(ListViewBindItem[] array, int index)
        {
            // Count is read from the view on each pass. Each this[i] also fills the cache, so the
            // array needs room from index for Count rows.
            for (int i = 0; i < Count; i++)
                array[index + i] = this[i];
        }

        public int Count
        {
            // Not cached, so it always reflects the view's current item count.
            get { return mList.GetItemCount(); }
        }

        public bool IsSynchronized
        {
            get { return true; }
        }

        public object SyncRoot
        {
            get { return this; }
        }

        #endregion

        #region IEnumerable

        public IEnumerator<ListViewBindItem> GetEnumerator()
        {
            // Walks the view's items directly, not the cached rows in mItems.
            return new ListViewBindSourceEnumerator(mList.GetEnumerator());
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }

        #endregion

        /// <summary>
        /// Adapts the view's enumerator by pairing each item with its position to make a row.
        /// </summary>
        public class ListViewBindSourceEnumerator : IEnumerator<ListViewBindItem>
        {
            private VListView.VListViewEnumerator mEnumerator;

            public ListViewBindSourceEnumerator(VListView.VListViewEnumerator vEnumerator)
            {
                mEnumerator = vEnumerator;
            }

            #region IEnumerator

            public bool MoveNext()
            {
                return mEnumerator.MoveNext();
            }

            public void Reset()
            {
                mEnumerator.Reset();
            }

            public ListViewBindItem Current
            {
                // Builds a new row on every read, so two reads at the same step give two separate
                // objects, neither of them from mItems.
                get { return new ListViewBindItem(mEnumerator.Current, mEnumerator.CurrentIndex); }
            }

            object IEnumerator.Current
            {
                get { return Current; }
            }

            #endregion

            public void Dispose() { }
        }

        /// <summary>
        /// Binding face of one VListItem. Each text part (thumb box, titles, subtitles) exposes
        /// visibility, text, colour, font style and weight, all read live from the item.
        /// </summary>
        public class ListViewBindItem
        {
            private VListItem mVListItem;
            /// <summary>
            /// Position in the view. IndexOf uses it as the cache key.
            /// </summary>
            private int mRealIndex;
            /// <summary>
            /// The four widths are set once in the constructor. Their setters only store the value.
            /// </summary>
            private GridLength mLeftWidth;
            private GridLength mRightWidth;
            private GridLength mThumbWidth;
            private GridLength mThumbRightWidth;
            private BitmapImage mThumbBitmap;
            private BitmapImage mThumbRightBitmap;

            public ListViewBindItem(VListItem vItem, int index)
            {
                mVListItem = vItem;
                mRealIndex = index;

                // Thumbnails show only when their image has a path; the titles take the spare
                // width on the left and what they need on the right.
                mThumbBitmap = BitmapOf(vItem.Thumb);
                mThumbRightBitmap = BitmapOf(vItem.ThumbRight);
                // A Thumb whose Path is empty gives a null bitmap, so this width is 0 and
                // ThumbVisibility is Collapsed.
                mThumbWidth = mThumbBitmap == null ? new GridLength(0) : GridLength.Auto;
                mThumbRightWidth = mThumbRightBitmap == null ? new GridLength(0) : GridLength.Auto;
                mLeftWidth = new GridLength(1, GridUnitType.Star);
                mRightWidth = GridLength.Auto;
            }

            public int Index
            {
                get { return mRealIndex; }
                private set { mRealIndex = value; }
            }

            public GridLength LeftWidth
            {
                get { return mLeftWidth; }
                set { mLeftWidth = value; }
            }

            public GridLength RightWidth
            {
                get { return mRightWidth; }
                set { mRightWidth = value; }
            }

            public GridLength ThumbWidth
            {
                get { return mThumbWidth; }
                set { mThumbWidth = value; }
            }

            public GridLength ThumbRightWidth
            {
                get { return mThumbRightWidth; }
                set { mThumbRightWidth = value; }
            }

            public System.Windows.Media.SolidColorBrush Background
            {
                // Converts BgColor again on each read. A null or empty colour gives null.
                get { return BrushOf(mVListItem.BgColor); }
            }

            public Visibility ThumbVisibility
            {
                // Follows the stored bitmap, so assigning ThumbBitmap later also changes this
                // result.
                get { return mThumbBitmap == null ? Visibility.Collapsed : Visibility.Visible; }
            }

            public BitmapImage ThumbBitmap
            {
                get { return mThumbBitmap; }
                set { mThumbBitmap = value; }
            }

            public Visibility ThumbRightVisibility
            {
                get { return mThumbRightBitmap == null ? Visibility.Collapsed : Visibility.Visible; }
            }

            public BitmapImage ThumbRightBitmap
            {
                get { return mThumbRightBitmap; }
                set { mThumbRightBitmap = value; }
            }

            public Visibility ThumbBoxVisibility
            {
                // Collapsed when the ThumbBox part is null, hidden, or has no text.
                get { return VisibilityOf(mVListItem.ThumbBox); }
            }

            public string ThumbBoxText
            {
                // The ?. gives null text when the part has been set to null.
                get { return mVListItem.ThumbBox?.Text; }
            }

            public SolidColorBrush ThumbBoxColor
            {
                get { return BrushOf(mVListItem.ThumbBox?.FontColor); }
            }

            public FontStyle ThumbBoxFontStyle
            {
                // The ?. passes a null style to ToFontStyle when ThumbBox is null, and the same
                // applies to the other font getters below.
                get { return (mVListItem.ThumbBox?.FontStyle).ToFontStyle(); }
            }

            public FontWeight ThumbBoxFontWeight
            {
                get { return (mVListItem.ThumbBox?.FontStyle).ToFontWeight(); }
            }

            public SolidColorBrush ThumbBoxBgColor
            {
                get { return BrushOf(mVListItem.ThumbBox?.BgColor); }
            }

            public Visibility TitleLeftVisibility
            {
                get { return VisibilityOf(mVListItem.TitleLeft); }
            }

            public string TitleLeftText
            {
                get { return mVListItem.TitleLeft?.Text; }
            }

            public SolidColorBrush TitleLeftColor
            {
                get { return BrushOf(mVListItem.TitleLeft?.FontColor); }
            }

            public FontStyle TitleLeftFontStyle
            {
                get { return (mVListItem.TitleLeft?.FontStyle).ToFontStyle(); }
            }

            public FontWeight TitleLeftFontWeight
            {
                get { return (mVListItem.TitleLeft?.FontStyle).ToFontWeight(); }
            }

            public Visibility TitleRightVisibility
            {
                get { return VisibilityOf(mVListItem.TitleRight); }
            }

            public string TitleRightText
            {
                get { return mVListItem.TitleRight?.Text; }
            }

            public SolidColorBrush TitleRightColor
            {
                get { return BrushOf(mVListItem.TitleRight?.FontColor); }
            }

            public FontStyle TitleRightFontStyle
            {
                get { return (mVListItem.TitleRight?.FontStyle).ToFontStyle(); }
            }

            public FontWeight TitleRightFontWeight
            {
                get { return (mVListItem.TitleRight?.FontStyle).ToFontWeight(); }
            }

            public Visibility SubLeftVisibility
            {
                get { return VisibilityOf(mVListItem.SubLeft); }
            }

            public string SubLeftText
            {
                get { return mVListItem.SubLeft?.Text; }
            }

            public SolidColorBrush SubLeftColor
            {
                get { return BrushOf(mVListItem.SubLeft?.FontColor); }
            }

            public FontStyle SubLeftFontStyle
            {
                get { return (mVListItem.SubLeft?.FontStyle).ToFontStyle(); }
            }

            public FontWeight SubLeftFontWeight
            {
                get { return (mVListItem.SubLeft?.FontStyle).ToFontWeight(); }
            }

            public Visibility SubRightVisibility
            {
                get { return VisibilityOf(mVListItem.SubRight); }
            }

            public string SubRightText
            {
                get { return mVListItem.SubRight?.Text; }
            }

            public SolidColorBrush SubRightColor
            {
                get { return BrushOf(mVListItem.SubRight?.FontColor); }
            }

            public FontStyle SubRightFontStyle
            {
                get { return (mVListItem.SubRight?.FontStyle).ToFontStyle(); }
            }

            public FontWeight SubRightFontWeight
            {
                get { return (mVListItem.SubRight?.FontStyle).ToFontWeight(); }
            }

            /// <summary>
            /// A text part shows when it exists, is visible and has text.
            /// </summary>
            private static Visibility VisibilityOf(VLabel label)
            {
                // Example: a label with Visible true and Text "" is still Collapsed.
                return label != null && label.Visible && !string.IsNullOrEmpty(label.Text) ? Visibility.Visible : Visibility.Collapsed;
            }

            /// <summary>
            /// A colour name or "#RRGGBB"/"#AARRGGBB" text as a brush; none gives null, so the
            /// template's own colour applies.
            /// </summary>
            private static SolidColorBrush BrushOf(string color)
            {
                // "Red" or "#FF0000" gives a solid red brush. A null or empty string gives null,
                // and the as cast also gives null for any brush that is not a SolidColorBrush.
                return string.IsNullOrEmpty(color) ? null : new BrushConverter().ConvertFromString(color) as SolidColorBrush;
            }

            private static BitmapImage BitmapOf(VImage image)
            {
                // Only an image with a non-empty Path is turned into a bitmap. Both the width and
                // the visibility of a thumb hinge on this result.
                return image == null || string.IsNullOrEmpty(image.Path) ? null : image.ToBitmap();
            }
        }

        public void Dispose() { }
    }
}
