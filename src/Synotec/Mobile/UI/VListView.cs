/*
 * Shows a caller-supplied list as a native list view whose rows are built on demand by GetItemFn
 * from a position. SetModel stores the model and, once Attach has bound a NotEditableListView,
 * installs a ListViewBindSource over this view as both the items source and the data context. The
 * list stays hidden until UpdateUI finds both the control and a model. Scroll moves of more than
 * one unit are passed to a throttler, and a tap on a single selected row reports its position
 * through ItemTapped. The empty-state label and icon are cached here and pushed to the control
 * when set while attached.
 */
using System;
using System.Collections;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Threading;
using Synotec.Mobile.Utils;

namespace Synotec.Mobile.UI
{
    /// <summary>
    /// Объект представления, который отображает набор данных в виде списка
    /// </summary>
    public class VListView : VControl
    {
        /// <summary>
        /// Last vertical offset seen, truncated to whole units; each new offset is compared with it
        /// to filter out sub-unit jitter.
        /// </summary>
        private long lastScrollValue = 0;
        /// <summary>
        /// The model from SetModel, kept across Detach; its Count drives GetItemCount and its
        /// enumerator drives VListViewEnumerator.
        /// </summary>
        private IList _itemsSourceA;

        /// <summary>
        /// Constructor
        /// </summary>
        public VListView() : base()
        {
        }


        #region UIComponents
        private global::Synotec.Win.UI.Controls.NotEditableListView _listView = null;


        /// <summary>
        /// Получить нативный контрол
        /// </summary>
        public ListView ToNative()
        {
            return _listView;
        }

        public override void Attach(FrameworkElement element)
        {
            base.Attach(element);

            _listView = element as global::Synotec.Win.UI.Controls.NotEditableListView;
            if (_listView == null) return;

            // Stays hidden until UpdateUI runs with a model set.
            _listView.Visibility = Visibility.Hidden;

            _listView.ScrollChanged += _listView_ScrollChanged;
            // Items take the mouse-down for selection, so the tap is read as the button comes up,
            // once the item is selected.
            _listView.PreviewMouseUp += _listView_MouseDown;

            // A model set before Attach is handed on now.
            if (_itemsSourceA != null) SetModel(_itemsSourceA);

        }

        private void _listView_ScrollChanged(object sender, ScrollChangedEventArgs e)
        {
            // The list's vertical scroll offset.
            var tmp = e.VerticalOffset;

            // Only a move of more than one unit either way signals the throttler: with a stored
            // 10, an offset of 10.8 does nothing and 11.5 fires.
            if (lastScrollValue > tmp + 1 || lastScrollValue + 1 < tmp) scrollThrottler.Invoke();
            
            // Stored truncated, so 11.5 becomes 11 and the next comparison is made against 11.
            lastScrollValue = (long)tmp;
        }

        private void _listView_MouseDown(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            var lb = sender as global::Synotec.Win.UI.Controls.NotEditableListView;
            if (lb == null) return;
            // Only a release on an item taps it, not one on the scrollbar.
            if (ItemsControl.ContainerFromElement(lb, e.OriginalSource as DependencyObject) == null) return;

            // A tap counts only when exactly one item is selected; none or several report nothing.
            if (lb.SelectedItems.Count != 1) return;
            if (lb.SelectedItems[0] ==null) return;

            // The position is the index of the selected item's container, looked up through the
            // generator rather than taken from the items list.
            var pos = lb.ItemContainerGenerator.IndexFromContainer(lb.ItemContainerGenerator.ContainerFromItem(lb.SelectedItems[0]));


            if (ItemTapped == null) return;

            ItemTapped(this, pos);
        }

        public override bool UpdateUI()
        {
            // Returns false, leaving the list hidden, until the control is attached and a model
            // has been set.
            if (_listView == null) return false;
            if (_itemsSourceA == null) return false;

            base.UpdateUI();
            _listView.Visibility = Visibility.Visible;

            return true;
        }

        public override void Detach()
        {
            // Dropping the reference makes SetModel and SetNativeProperty stop at their null
            // checks.
            _listView = null;

            base.Detach();
        }

        /// <summary>
        /// Задать свойство напрямую через ссылку на нативный компонент
        /// </summary>
        protected override bool SetNativeProperty([System.Runtime.CompilerServices.CallerMemberName]string propertyName = "")
        {
            if (_listView == null) return false;
            
            // Добавить новое заданное свойство для UIControl
            switch (propertyName)
            {
                case nameof(EmptyLabel):
                    // A new transparent Label is made on each change, with the text as its
                    // DataContext rather than its Content.
                    var lbl = new Label() { Background = System.Windows.Media.Brushes.Transparent};
                    lbl.DataContext = EmptyLabel;
                    _listView.EmptyLabel = lbl;
                    break;
                case nameof(EmptyIcon):
                    // A null EmptyIcon passes null to the control.
                    _listView.EmptyIcon = EmptyIcon?.ToNative();
                    break;
                default:
                    // Names shared by every control (Enabled, Visible, fonts) go to the base.
                    return base.SetNativeProperty(propertyName);
            }


            return true;
        }
        #endregion

        #region Native Value
        private Func<int, VListItem> cacheNativeGetItemFn = null;
        private Action<VListView, int> cacheNativeItemTapped = null;
        /// <summary>
        /// Created with Loaded dispatcher priority and shared by every scroll event of this view.
        /// </summary>
        private EventThrottler scrollThrottler = new EventThrottler(DispatcherPriority.Loaded);
        private string cacheNativeEmptyLabel = string.Empty;
        private VImage cacheNativeEmptyIcon = null;

        /// <summary>
        /// The model is stored even when detached, and the control gets a source here or, for a
        /// model set before Attach, when Attach hands it on. The list then shows (UpdateUI).
        /// </summary>
        public void SetModel (IList model)
        {
            _itemsSourceA = model;

            if (_listView == null) return;

            // A fresh bind source is made over this view on each call and serves as both
            // ItemsSource and DataContext.
            var src = new ListViewBindSource(this);

            _listView.ItemsSource = src; 
            _listView.DataContext = src;

            // With a null model this returns false and the visibility is left as it was.
            UpdateUI();
        }
        

        public Func<int, VListItem> GetItemFn
        {
            get { return cacheNativeGetItemFn; }
            set { this.SetField(x => x.cacheNativeGetItemFn, value); }
        }

        public Action<VListView, int> ItemTapped
        {
            get { return cacheNativeItemTapped; }
            set { this.SetField(x => x.cacheNativeItemTapped, value); }
        }
        
        /// <summary>
        /// Задать новый выбранный элемент из нативной стороны
        /// </summary>
        public void OnItemTapped(int position)
        {
            if (ItemTapped == null) return;
            ItemTapped(this, position);
        }

        public string EmptyLabel
        {
            get { return cacheNativeEmptyLabel; }
            set { this.SetField(x => x.cacheNativeEmptyLabel, value, string.Empty); }
        }

        public VImage EmptyIcon
        {
            get { return cacheNativeEmptyIcon; }
            set { this.SetField(x => x.cacheNativeEmptyIcon, value); }
        }

        public int GetItemCount()
        {
            var list = _itemsSourceA as IList;
            // Zero until a model is set.
            if (list == null) return 0;

            return list.Count;
        }

        public VListViewEnumerator GetEnumerator()
        {
            // Needs SetModel to have been called with a non-null list, since the enumerator calls
            // GetEnumerator on it.
            return new VListViewEnumerator(_itemsSourceA, GetItemFn);
        }

        private VListItem GetItem(int position)
        {
            return GetItemFn(position);
        }

        #endregion
        #region VListViewEnumerator class
        /// <summary>
        /// Walks the model only to count positions; Current asks getItemFn for the row at
        /// CurrentIndex, so each read of Current calls getItemFn again.
        /// </summary>
        public class VListViewEnumerator : System.Collections.Generic.IEnumerator<VListItem>
        {
            private readonly Func<int, VListItem> getItemFn;
            private readonly IEnumerator mModel;

            public VListViewEnumerator(IList model, Func<int, VListItem> getItemFn)
            {
                mModel = model.GetEnumerator();
                this.getItemFn = getItemFn;
                // Starts before the first item, as IEnumerator requires; Reset returns it here.
                CurrentIndex = -1;
            }

            public int CurrentIndex { get; private set; }

            public bool MoveNext()
            {
                if (mModel.MoveNext())
                {
                    CurrentIndex++;
                    return true;
                }

                Dispose();
                return false;
            }

            public void Reset()
            {
                mModel.Reset();
                CurrentIndex = -1;
            }

            /// <summary>
            /// Reading Current before MoveNext passes -1 to getItemFn.
            /// </summary>
            public VListItem Current => getItemFn(CurrentIndex);

            object IEnumerator.Current => this.Current;

            public void Dispose() { }
        }
        #endregion
    }
}
