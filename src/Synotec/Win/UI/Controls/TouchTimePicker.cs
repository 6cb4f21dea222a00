/*
 * Time-of-day picker control in which SelectedTime drives the displayed text. Each change to
 * SelectedTime is formatted with DisplayFormat into TimeText and then announced through the
 * bubbling SelectedTimeChanged routed event. Bounds, 24-hour display and the minute step are
 * exposed as dependency properties. The default look comes from a theme style keyed on the type.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Media;
using Synotec.Win.Utils;
using Synotec.Common.Utils;

namespace Synotec.Win.UI.Controls
{
    [TemplatePart(Name = "PART_InlinePicker", Type = typeof(InlineTimePicker))]
    [TemplatePart(Name = "PART_Popup", Type = typeof(Popup))]
    [TemplatePart(Name = "PART_TimeText", Type = typeof(TextBox))]
    public class TouchTimePicker : Control
    {
        private TextBox PART_TimeText;
        private TextBox PART_StdTimeText;
        private Popup PART_Popup;
        private InlineTimePicker PART_InlinePicker;

        public static readonly DependencyProperty TimeTextProperty =
            DependencyProperty.Register("TimeText",
            typeof (string), typeof (TouchTimePicker), new UIPropertyMetadata(string.Empty));

        /// <summary>
        /// The default comes from the short time pattern of SharedUtils.FormatCulture and is read
        /// once at type initialisation. Changing DisplayFormat later does not reformat TimeText
        /// until SelectedTime changes again.
        /// </summary>
        public static readonly DependencyProperty DisplayFormatProperty =
            DependencyProperty.Register("DisplayFormat",
            typeof (string), typeof(TouchTimePicker), new UIPropertyMetadata(
                SharedUtils.FormatCulture.DateTimeFormat.ShortTimePattern));

        public static readonly DependencyProperty ButtonBrushProperty =
            DependencyProperty.Register("ButtonBrush",
            typeof(Brush), typeof(TouchTimePicker), new UIPropertyMetadata(
                UIUtils.ToBrush("Black")));

        /// <summary>
        /// The TimeSpan.MinValue and MaxValue defaults leave the range open.
        /// </summary>
        public static readonly DependencyProperty MinTimeProperty =
            DependencyProperty.Register("MinTime",
            typeof(TimeSpan), typeof(TouchTimePicker), new UIPropertyMetadata(TimeSpan.MinValue));

        public static readonly DependencyProperty MaxTimeProperty =
            DependencyProperty.Register("MaxTime",
            typeof(TimeSpan), typeof(TouchTimePicker), new UIPropertyMetadata(TimeSpan.MaxValue));

        public static readonly DependencyProperty Display24HourProperty =
            DependencyProperty.Register("Display24Hour",
            typeof(bool), typeof(TouchTimePicker), new UIPropertyMetadata(false));

        public static readonly DependencyProperty MinuteIntervalProperty =
            DependencyProperty.Register("MinuteInterval",
            typeof(int), typeof(TouchTimePicker), new UIPropertyMetadata(1));

        /// <summary>
        /// Defaults to midnight. The changed callback does not run for a default value, so TimeText
        /// stays empty until SelectedTime is first set to something other than zero.
        /// </summary>
        public static readonly DependencyProperty SelectedTimeProperty =
            DependencyProperty.Register("SelectedTime",
            typeof(TimeSpan), typeof(TouchTimePicker), new UIPropertyMetadata(
                new TimeSpan(0, 0, 0), OnSelectedTimeChanged, OnCoerceSelectedTime));

        public string TimeText { get { return (String)GetValue(TimeTextProperty); } set { SetValue(TimeTextProperty, value); } }
        public string DisplayFormat { get { return (String)GetValue(DisplayFormatProperty); } set { SetValue(DisplayFormatProperty, value); } }
        public Brush ButtonBrush { get { return (Brush)GetValue(ButtonBrushProperty); } set { SetValue(ButtonBrushProperty, value); } }
        public TimeSpan MinTime { get { return (TimeSpan)GetValue(MinTimeProperty); } set { SetValue(MinTimeProperty, value); } }
        public TimeSpan MaxTime { get { return (TimeSpan)GetValue(MaxTimeProperty); } set { SetValue(MaxTimeProperty, value); } }
        public bool Display24Hour { get { return (bool)GetValue(Display24HourProperty); } set { SetValue(Display24HourProperty, value); } }
        public int MinuteInterval { get { return (int)GetValue(MinuteIntervalProperty); } set { SetValue(MinuteIntervalProperty, value); } }
        public TimeSpan SelectedTime { get { return (TimeSpan)GetValue(SelectedTimeProperty); } set { SetValue(SelectedTimeProperty, value); } }

        /// <summary>
        /// Passes the value through unchanged, so no check against MinTime or MaxTime happens here.
        /// </summary>
        private static object OnCoerceSelectedTime(DependencyObject d, object baseValue) { return baseValue; }

        /// <summary>
        /// Runs only when the stored value actually changes; setting the same TimeSpan again
        /// neither reformats the text nor raises the event.
        /// </summary>
        private static void OnSelectedTimeChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            // Adding the span to today's date lets DateTime format patterns apply to it. With
            // "HH:mm", 14:30 becomes "14:30". A span of 25 hours rolls into tomorrow and shows as
            // "01:00". A span that takes the date outside DateTime's range throws.
            var picker = (TouchTimePicker)d;
            // The text box shows the time in the display format.
            picker.TimeText = DateTime.Today.Add((TimeSpan)e.NewValue).ToString(picker.DisplayFormat);
            // Raised after TimeText is updated, so handlers already see the new text; the
            // arguments carry both the old and the new span.
            picker.RaiseEvent(new TimeSelectedChangedRoutedEventArgs(SelectedTimeChangedEvent) { OldTime = (TimeSpan)e.OldValue, NewTime = (TimeSpan)e.NewValue });
        }

        bool preventLostFocus = false;

        public TouchTimePicker()
        {
        }

        static TouchTimePicker()
        {
            // Makes the control look up its default style by its own type, so its template comes
            // from a theme dictionary or an explicit style.
            DefaultStyleKeyProperty.OverrideMetadata(typeof(TouchTimePicker),
                new FrameworkPropertyMetadata(typeof(TouchTimePicker)));
        }

        /// <summary>
        /// Handlers are kept in the element's routed-event handler store rather than in a delegate
        /// field.
        /// </summary>
        public event TimeSelectedChangedEventHandler SelectedTimeChanged
        {
            add { AddHandler(SelectedTimeChangedEvent, value); }
            remove { RemoveHandler(SelectedTimeChangedEvent, value); }
        }

        /// <summary>
        /// Bubbles up through the ancestors, so one container can react to changes from several
        /// time pickers.
        /// </summary>
        public static readonly RoutedEvent SelectedTimeChangedEvent =
            EventManager.RegisterRoutedEvent("SelectedTimeChanged", RoutingStrategy.Bubble,
                typeof(TimeSelectedChangedEventHandler), typeof(TouchTimePicker));
    }
}
