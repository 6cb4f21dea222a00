/*
 * Date entry control whose look comes from a theme style keyed on its own type. OnApplyTemplate
 * finds the named template parts and wires them so that pressing or focusing either entry box
 * moves focus to the date text box and selects all of its text. The selected date, its bounds, the
 * display format and the button brush are dependency properties, and SelectedDateChanged is a
 * bubbling routed event reached through a CLR event wrapper. OnGotFocus reads the parts stored by
 * OnApplyTemplate, so the template must be applied before the control takes focus.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Media;
using Synotec.Win.Utils;
using Synotec.Common.Utils;

namespace Synotec.Win.UI.Controls
{
    [TemplatePart(Name = "PART_InlinePicker", Type = typeof(InlineDatePicker))]
    [TemplatePart(Name = "PART_Popup", Type = typeof(Popup))]
    [TemplatePart(Name = "PART_DateText", Type = typeof(TextBox))]
    public class TouchDatePicker : Control
    {
        /// <summary>
        /// Text box that receives focus and full selection; it is assigned in OnApplyTemplate and
        /// is null before then.
        /// </summary>
        private TextBox PART_DateText;
        /// <summary>
        /// Secondary text box that passes focus and mouse capture on to PART_DateText; OnGotFocus
        /// shows or collapses it.
        /// </summary>
        private TextBox PART_StdDTText;
        private Popup PART_Popup;
        private InlineDatePicker PART_InlinePicker;

        public static readonly DependencyProperty DateTextProperty =
            DependencyProperty.Register("DateText",
            typeof (string), typeof (TouchDatePicker), new UIPropertyMetadata(string.Empty));

        /// <summary>
        /// The default is read once from SharedUtils.FormatCulture when the type initialises, so
        /// later culture changes do not alter it.
        /// </summary>
        public static readonly DependencyProperty DisplayFormatProperty =
            DependencyProperty.Register("DisplayFormat",
            typeof (string), typeof(TouchDatePicker), new UIPropertyMetadata(
                SharedUtils.FormatCulture.DateTimeFormat.ShortDatePattern));

        public static readonly DependencyProperty ButtonBrushProperty =
            DependencyProperty.Register("ButtonBrush",
            typeof(Brush), typeof(TouchDatePicker), new UIPropertyMetadata(
                UIUtils.ToBrush("Black")));

        /// <summary>
        /// The MinValue and MaxValue defaults leave the date range open.
        /// </summary>
        public static readonly DependencyProperty MinDateProperty =
            DependencyProperty.Register("MinDate",
            typeof(DateTime), typeof(TouchDatePicker), new UIPropertyMetadata(DateTime.MinValue));

        public static readonly DependencyProperty MaxDateProperty =
            DependencyProperty.Register("MaxDate",
            typeof(DateTime), typeof(TouchDatePicker), new UIPropertyMetadata(DateTime.MaxValue));

        /// <summary>
        /// The default is the time read once when the type initialises. Every instance shares it,
        /// so it includes a time of day and does not advance while the application runs.
        /// </summary>
        public static readonly DependencyProperty SelectedDateProperty =
            DependencyProperty.Register("SelectedDate",
            typeof(DateTime), typeof(TouchDatePicker), new UIPropertyMetadata(
                ServiceStack.Text.SystemTime.Now, OnSelectedDateChanged, OnCoerceSelectedDate));

        public string DateText { get { return (String)GetValue(DateTextProperty); } set { SetValue(DateTextProperty, value); } }
        public string DisplayFormat { get { return (String)GetValue(DisplayFormatProperty); } set { SetValue(DisplayFormatProperty, value); } }
        public Brush ButtonBrush { get { return (Brush)GetValue(ButtonBrushProperty); } set { SetValue(ButtonBrushProperty, value); } }
        public DateTime MinDate { get { return (DateTime)GetValue(MinDateProperty); } set { SetValue(MinDateProperty, value); } }
        public DateTime MaxDate { get { return (DateTime)GetValue(MaxDateProperty); } set { SetValue(MaxDateProperty, value); } }
        public DateTime SelectedDate { get { return (DateTime)GetValue(SelectedDateProperty); } set { SetValue(SelectedDateProperty, value); } }

        /// <summary>
        /// Returns the value as given, so SelectedDate is not clamped to MinDate or MaxDate here.
        /// </summary>
        private static object OnCoerceSelectedDate(DependencyObject d, object baseValue) { return baseValue; }

        private static void OnSelectedDateChanged(DependencyObject d, DependencyPropertyChangedEventArgs e) { }

        bool preventLostFocus = false;

        public TouchDatePicker()
        {
        }

        static TouchDatePicker()
        {
            // Makes the control look up its default style by its own type, so its template must
            // come from a theme dictionary or an explicit style.
            DefaultStyleKeyProperty.OverrideMetadata(typeof(TouchDatePicker),
                new FrameworkPropertyMetadata(typeof(TouchDatePicker)));
        }

        /// <summary>
        /// Handlers are kept in the element's routed-event handler store rather than in a delegate
        /// field.
        /// </summary>
        public event DateSelectedChangedEventHandler SelectedDateChanged
        {
            add { AddHandler(SelectedDateChangedEvent, value); }
            remove { RemoveHandler(SelectedDateChangedEvent, value); }
        }

        /// <summary>
        /// Bubbles up through the ancestors, so one parent can handle changes from several pickers.
        /// </summary>
        public static readonly RoutedEvent SelectedDateChangedEvent =
            EventManager.RegisterRoutedEvent("SelectedDateChanged", RoutingStrategy.Bubble,
                typeof(DateSelectedChangedEventHandler), typeof(TouchDatePicker));

        public override void OnApplyTemplate()
        {
            // The template must contain a TextBox named PART_StdDTText, because the cast and the
            // GotFocus wiring both assume it exists.
            PART_StdDTText = (TextBox)Template.FindName("PART_StdDTText", this);
            PART_StdDTText.GotFocus += PART_StdDTText_OnGotFocus;

            PART_DateText = (TextBox)Template.FindName("PART_DateText", this);
            PART_DateText.PreviewMouseLeftButtonDown += PART_DateText_PreviewMouseLeftButtonDown;
            PART_InlinePicker = (InlineDatePicker)Template.FindName("PART_InlinePicker", this);

            // Requests keyboard focus for the inline picker as soon as the template is applied;
            // the request has no effect if that element cannot take focus yet.
            PART_InlinePicker.Focus();

            PART_Popup = (Popup)Template.FindName("PART_Popup", this);
        }

        /// <summary>
        /// Moves focus to PART_DateText and captures the mouse to it, so mouse input goes there
        /// until capture is released. It then selects all of the text so that typing replaces the
        /// date.
        /// </summary>
        void PART_StdDTText_OnGotFocus(object sender, RoutedEventArgs e)
        {
            PART_DateText.Focus();
            Mouse.Capture(PART_DateText);
            PART_DateText.SelectAll();
        }

        /// <summary>
        /// Runs on the tunnelling preview of a left press, before the text box handles the press
        /// itself, so a single tap both focuses the box and selects its whole text.
        /// </summary>
        void PART_DateText_PreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            PART_DateText.Focus();
            PART_DateText.SelectAll();
        }

        protected override void OnGotFocus(RoutedEventArgs e)
        {
            base.OnGotFocus(e);
            // Relies on OnApplyTemplate having stored the parts. Selecting everything on focus
            // lets new input overwrite the entire date.
            PART_DateText.SelectAll();

            // Checked on every focus: the secondary box is visible when
            // SharedUtils.AppHideInlinePickers is true and collapsed otherwise.
            PART_StdDTText.Visibility = SharedUtils.AppHideInlinePickers
                ? Visibility.Visible : Visibility.Collapsed;
        }
    }
}
