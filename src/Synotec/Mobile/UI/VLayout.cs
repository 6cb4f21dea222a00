using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Runtime.CompilerServices;
using Synotec.Win.UI.Controls;
using Synotec.Win.UI.Utils;
using Synotec.Win.UI;

namespace Synotec.Mobile.UI
{
    /// <summary>
    /// Wraps a WPF Panel. The only native event is a left-button press reported as a tap, and only
    /// the properties every element has (VVisualElement's) reach the panel.
    /// </summary>
    public class VLayout : VVisualElement
    {
        #region Protected Members
        protected Panel _panel;
        #endregion

        /// <summary>
        /// Fully transparent, "#AARRGGBB": the background of elements that set none.
        /// </summary>
        public const string Transparent = "#00000000";

        #region Constructors
        public VLayout()
        {
        }

        public VLayout(params VElement[] children)
        {
            Children.AddRange(children);
        }
        #endregion

        #region Properties
        /// <summary>
        /// Marks the layout busy or not: while busy its controls are disabled, unless
        /// keepEnabled (the action can be stopped from them).
        /// </summary>
        public void UpdateBusy(bool busy, bool keepEnabled = true)
        {
            foreach (var child in Children)
            {
                if (child is VControl control)
                    control.Enabled = !busy || keepEnabled;
                else if (child is VLayout layout)
                    layout.UpdateBusy(busy, keepEnabled);
            }
        }

        /// <summary>
        /// Adds the child at the end and returns it.
        /// </summary>
        public T AddChildView<T>(T child) where T : VElement
        {
            Children.Add(child);
            child.Parent = this;
            return child;
        }

        /// <summary>
        /// The first child (at any depth) of type T that matches, or null.
        /// </summary>
        public T FindChildView<T>(System.Func<T, bool> match) where T : VElement
        {
            foreach (var child in Children)
            {
                if (child is T t && match(t))
                    return t;
                var found = (child as VLayout)?.FindChildView(match);
                if (found != null)
                    return found;
            }
            return null;
        }

        /// <summary>
        /// The elements placed in this layout, in order.
        /// </summary>
        public List<VElement> Children { get; } = new List<VElement>();

        public VLayoutOrientation Orientation { get; set; }

        public int BorderRadius { get; set; }

        /// <summary>
        /// Fixed size along the parent layout's orientation; 0 lets the children size it.
        /// </summary>
        public int Size { get; set; }
        #endregion

        #region Public Methods
        public Grid ToNative()
        {
            // Returns null when the attached panel is not a Grid.
            return _panel as Grid;
        }

        public override void Attach(FrameworkElement element)
        {
            base.Attach(element);
            _panel = element as Panel;

            if (_panel != null)
            {
                // Fires on mouse down, not on release.
                _panel.MouseLeftButtonDown += (a, b) => FireTapped();
            }
        }
        #endregion

        #region Main Members
        protected override bool SetNativeProperty([CallerMemberName] string propertyName = "")
        {
            return base.SetNativeProperty(propertyName);
        }
        #endregion

        #region Public Methods
        public override void Detach()
        {
            _panel = null;
        }

        public override bool UpdateUI()
        {
            return true;
        }
        #endregion
    }
}
