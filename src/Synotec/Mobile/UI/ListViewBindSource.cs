using Synotec.Mobile;
using Synotec.Mobile.Drawing;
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
    /// <summary>
    /// Exposes the rows of a VListView as a list of ListViewBindItem so that WPF controls can bind
    /// to them. Each row is one ListViewBindItem.
    /// </summary>
    public class ListViewBindSource : IList<ListViewBindSource.ListViewBindItem>, IDisposable
    {
        private VListView mList;

        /// <summary>
        /// Keeps a reference to the given VListView instead of copying its rows.
        /// </summary>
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
            return true;
        }

        public int IndexOf(ListViewBindItem value)
        {
            return 0;
        }

        public void Insert(int index, ListViewBindItem value)
        {
        }

        /// <summary>
        /// The list reports itself as fixed-size and read-only, so bound controls will not offer
        /// row edits. Add, Insert, Remove, RemoveAt, Clear and the indexer setter leave the list
        /// unchanged.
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
            return true;
        }

        public void RemoveAt(int index)
        {
        }

        public ListViewBindItem this[int index]
        {
            get
            {
                return null;
            }
            set
            {
            }
        }

        #endregion

        #region ICollection

        public void CopyTo(ListViewBindItem[] array, int index)
        {
        }

        public int Count
        {
            get { return 0; }
        }

        public bool IsSynchronized
        {
            get { return true; }
        }

        public object SyncRoot
        {
            get { return null; }
        }

        #endregion

        #region IEnumerable

        public IEnumerator<ListViewBindItem> GetEnumerator()
        {
            return null;
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return null;
        }

        #endregion

        /// <summary>
        /// Wraps a VListView enumerator, so the rows come out in the order that VListView yields
        /// them.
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
                return true;
            }

            public void Reset()
            {
            }

            public ListViewBindItem Current
            {
                get { return null; }
            }

            object IEnumerator.Current
            {
                get { return null; }
            }

            #endregion

            public void Dispose() { }
        }

        /// <summary>
        /// One displayed row. It holds the source VListItem, the row's real position, its column
        /// widths and its thumbnail bitmaps. Widths and bitmaps can be set from outside through
        /// their setters.
        /// </summary>
        public class ListViewBindItem
        {
            private VListItem mVListItem;
            private int mRealIndex;
            private GridLength mLeftWidth;
            private GridLength mRightWidth;
            private GridLength mThumbWidth;
            private GridLength mThumbRightWidth;
            private BitmapImage mThumbBitmap;
            private BitmapImage mThumbRightBitmap;

            public ListViewBindItem(VListItem vItem, int index) { }

            /// <summary>
            /// The setter is private, so only the item itself can change its position.
            /// </summary>
            public int Index
            {
                get { return 0; }
                private set { }
            }

            /// <summary>
            /// Widths are GridLength values so that a row template can bind them straight to Grid
            /// column definitions as pixel, star or auto sizes.
            /// </summary>
            public GridLength LeftWidth
            {
                get { return new GridLength(); }
                set { }
            }

            public GridLength RightWidth
            {
                get { return new GridLength(); }
                set { }
            }

            public GridLength ThumbWidth
            {
                get { return new GridLength(); }
                set { }
            }

            public GridLength ThumbRightWidth
            {
                get { return new GridLength(); }
                set { }
            }

            public System.Windows.Media.SolidColorBrush Background
            {
                get { return null; }
            }

            /// <summary>
            /// Each Visibility property goes with the content property beside it. This lets a
            /// template hide a thumbnail or text part on its own.
            /// </summary>
            public Visibility ThumbVisibility
            {
                get { return new Visibility(); }
            }

            public BitmapImage ThumbBitmap
            {
                get { return null; }
                set { }
            }

            public Visibility ThumbRightVisibility
            {
                get { return new Visibility(); }
            }

            public BitmapImage ThumbRightBitmap
            {
                get { return null; }
                set { }
            }

            /// <summary>
            /// The ThumbBox properties describe the text badge. Its text, foreground, background,
            /// font style and weight are bound separately.
            /// </summary>
            public Visibility ThumbBoxVisibility
            {
                get { return new Visibility(); }
            }

            public string ThumbBoxText
            {
                get { return null; }
            }

            public SolidColorBrush ThumbBoxColor
            {
                get { return null; }
            }

            public FontStyle ThumbBoxFontStyle
            {
                get { return new FontStyle(); }
            }

            public FontWeight ThumbBoxFontWeight
            {
                get { return new FontWeight(); }
            }

            public SolidColorBrush ThumbBoxBgColor
            {
                get { return null; }
            }

            /// <summary>
            /// The left and right title and subtitle parts each expose the same set of properties:
            /// visibility, text, colour, font style and weight. They match the VLabel parts of
            /// VListItem.
            /// </summary>
            public Visibility TitleLeftVisibility
            {
                get { return new Visibility(); }
            }

            public string TitleLeftText
            {
                get { return null; }
            }

            public SolidColorBrush TitleLeftColor
            {
                get { return null; }
            }

            public FontStyle TitleLeftFontStyle
            {
                get { return new FontStyle(); }
            }

            public FontWeight TitleLeftFontWeight
            {
                get { return new FontWeight(); }
            }

            public Visibility TitleRightVisibility
            {
                get { return new Visibility(); }
            }

            public string TitleRightText
            {
                get { return null; }
            }

            public SolidColorBrush TitleRightColor
            {
                get { return null; }
            }

            public FontStyle TitleRightFontStyle
            {
                get { return new FontStyle(); }
            }

            public FontWeight TitleRightFontWeight
            {
                get { return new FontWeight(); }
            }

            public Visibility SubLeftVisibility
            {
                get { return new Visibility(); }
            }

            public string SubLeftText
            {
                get { return null; }
            }

            public SolidColorBrush SubLeftColor
            {
                get { return null; }
            }

            public FontStyle SubLeftFontStyle
            {
                get { return new FontStyle(); }
            }

            public FontWeight SubLeftFontWeight
            {
                get { return new FontWeight(); }
            }

            public Visibility SubRightVisibility
            {
                get { return new Visibility(); }
            }

            public string SubRightText
            {
                get { return null; }
            }

            public SolidColorBrush SubRightColor
            {
                get { return null; }
            }

            public FontStyle SubRightFontStyle
            {
                get { return new FontStyle(); }
            }

            public FontWeight SubRightFontWeight
            {
                get { return new FontWeight(); }
            }
        }

        public void Dispose() { }
    }
}
