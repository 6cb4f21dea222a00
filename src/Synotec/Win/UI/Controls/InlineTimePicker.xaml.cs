/*
 * A WPF templated control for picking a time of day, with hour and minute text boxes, up and down
 * buttons and an AM/PM toggle taken from its template. SelectedHour and SelectedMinute are the
 * working values. Their change callbacks rebuild SelectedTime, which is coerced through
 * DateTimeUtil.ValidateSeconds, and write formatted text into the template's boxes. The boxes'
 * TextChanged handlers parse typed text back into those values. OnApplyTemplate must run before
 * any text is shown: until then the callbacks update the values but skip the boxes.
 * ChangeSelectedTime clamps to MinTime and MaxTime and raises the bubbling SelectedTimeChanged
 * event; it is reached from the Display24Hour callback.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Media;
using Synotec.Win.Utils;

namespace Synotec.Win.UI.Controls {
    /// <summary>
    /// These attributes name the template parts that OnApplyTemplate looks up; a part the template
    /// lacks is left unwired, because each lookup is null-checked.
    /// </summary>
    [TemplatePart(Name = "PART_MinuteDown", Type = typeof(ButtonBase))]
    [TemplatePart(Name = "PART_HourUp", Type = typeof(ButtonBase))]
    [TemplatePart(Name = "PART_MinuteUp", Type = typeof(ButtonBase))]
    [TemplatePart(Name = "PART_HourDown", Type = typeof(ButtonBase))]
    [TemplatePart(Name = "PART_Hours", Type = typeof(TextBox))]
    [TemplatePart(Name = "PART_Minutes", Type = typeof(TextBox))]
    [TemplatePart(Name = "PART_AmPm", Type = typeof(ButtonBase))]
    public class InlineTimePicker : Control {
        /// <summary>
        /// Set while Minutes_ValuesChanged runs, so that Hour_ValuesChanged ignores hour text
        /// changes during that time.
        /// </summary>
        private Boolean _isMinuteTextChange = false;
        private int _hourIndex = 0;
        private int _minuteIndex = 0;
        private int _amPmDesignatorIndex = 0;
        private TextBox _hourTextBox;
        private TextBox _minuteTextBox;
        private TextBox _amPmDesignatorTextBox;
        private ButtonBase _amPmButton;
        private Boolean _isTimeToggle = false;

        private string newVal = string.Empty;
        private string oldVal = string.Empty;

        #region Fields

        public static readonly DependencyProperty ButtonBrushProperty = DependencyProperty.Register("ButtonBrush", typeof(Brush), typeof(InlineTimePicker), new UIPropertyMetadata(UIUtils.ToBrush("#b1b1b1")));
        /// <summary>
        /// MinTime defaults to TimeSpan.MinValue and MaxTime to TimeSpan.MaxValue, so the clamping
        /// in ChangeSelectedTime has no effect until a caller narrows them.
        /// </summary>
        public static readonly DependencyProperty MinTimeProperty = DependencyProperty.Register("MinTime", typeof(TimeSpan), typeof(InlineTimePicker), new UIPropertyMetadata(TimeSpan.MinValue, OnMinTimeChanged));
        public static readonly DependencyProperty MaxTimeProperty = DependencyProperty.Register("MaxTime", typeof(TimeSpan), typeof(InlineTimePicker), new UIPropertyMetadata(TimeSpan.MaxValue, OnMaxTimeChanged));
        /// <summary>
        /// The step used by the minute up and down buttons; it defaults to 1.
        /// </summary>
        public static readonly DependencyProperty MinuteIntervalProperty = DependencyProperty.Register("MinuteInterval", typeof(int), typeof(InlineTimePicker), new UIPropertyMetadata(1));
        public static readonly DependencyProperty Display24HourProperty = DependencyProperty.Register("Display24Hour", typeof(bool), typeof(InlineTimePicker), new UIPropertyMetadata(false, On24HourDayChanged));
        /// <summary>
        /// Every value set here passes through OnCoerceSelectedTime before it is stored.
        /// </summary>
        public static readonly DependencyProperty SelectedTimeProperty = DependencyProperty.Register("SelectedTime", typeof(TimeSpan), typeof(InlineTimePicker), new UIPropertyMetadata(new TimeSpan(0, 0, 0), OnSelectedTimeChanged, OnCoerceSelectedTime));
        /// <summary>
        /// SelectedHour holds 0 to 23 in both display modes; the 12-hour mode only changes how the
        /// hour box shows it.
        /// </summary>
        public static readonly DependencyProperty SelectedHourProperty = DependencyProperty.Register("SelectedHour", typeof(int), typeof(InlineTimePicker), new UIPropertyMetadata(0, OnSelectedHourChanged));
        public static readonly DependencyProperty SelectedMinuteProperty = DependencyProperty.Register("SelectedMinute", typeof(int), typeof(InlineTimePicker), new UIPropertyMetadata(0, OnSelectedMinuteChanged));


        #endregion

        #region Properties
        public Action ShiftTabAction { get; set; }
        public Brush ButtonBrush {
            get {
                return (Brush)this.GetValue(ButtonBrushProperty);
            }
            set {
                this.SetValue(ButtonBrushProperty, value);
            }
        }

        public TimeSpan MinTime {
            get {
                return (TimeSpan)this.GetValue(MinTimeProperty);
            }
            set {
                this.SetValue(MinTimeProperty, value);
            }
        }

        public TimeSpan MaxTime {
            get {
                return (TimeSpan)this.GetValue(MaxTimeProperty);
            }
            set {
                this.SetValue(MaxTimeProperty, value);
            }
        }

        public int MinuteInterval {
            get {
                return (int)this.GetValue(MinuteIntervalProperty);
            }
            set {
                this.SetValue(MinuteIntervalProperty, value);
            }
        }

        public bool Display24Hour {
            get {
                return (bool)this.GetValue(Display24HourProperty);
            }
            set {
                this.SetValue(Display24HourProperty, value);
            }
        }

        public TimeSpan SelectedTime {
            get {
                return (TimeSpan)this.GetValue(SelectedTimeProperty);
            }
            set {
                this.SetValue(SelectedTimeProperty, value);
            }
        }

        /// <summary>
        /// The stored SelectedTime is whatever DateTimeUtil.ValidateSeconds returns for the value
        /// being set; the control instance is cast but not otherwise used.
        /// </summary>
        private static object OnCoerceSelectedTime(DependencyObject d, object baseValue) {
            InlineTimePicker dateTimePicker = (InlineTimePicker)d;

            TimeSpan newValue = DateTimeUtil.ValidateSeconds((TimeSpan)baseValue);


            return newValue;
        }

        private static void OnSelectedTimeChanged(DependencyObject d, DependencyPropertyChangedEventArgs e) {

        }

        public int SelectedHour {
            get {
                return (int)this.GetValue(SelectedHourProperty);
            }
            set {
                this.SetValue(SelectedHourProperty, value);
            }
        }



        public int SelectedMinute {
            get {
                return (int)this.GetValue(SelectedMinuteProperty);
            }
            set {
                this.SetValue(SelectedMinuteProperty, value);
            }
        }

        #endregion
        #region Events
        // Routed events

        public static readonly RoutedEvent SelectedTimeChangedEvent = EventManager.RegisterRoutedEvent("SelectedTimeChanged", RoutingStrategy.Bubble, typeof(TimeSelectedChangedEventHandler), typeof(InlineTimePicker));

        public event TimeSelectedChangedEventHandler SelectedTimeChanged {
            add { AddHandler(SelectedTimeChangedEvent, value); }
            remove { RemoveHandler(SelectedTimeChangedEvent, value); }
        }
        #endregion

        /// <summary>
        /// Overriding the default style key makes WPF look up this control's default style and
        /// template in the theme resources, keyed by this type.
        /// </summary>
        static InlineTimePicker() {
            DefaultStyleKeyProperty.OverrideMetadata(typeof(InlineTimePicker), new FrameworkPropertyMetadata(typeof(InlineTimePicker)));
        }

        public InlineTimePicker() {
        }


        private static void OnMinTimeChanged(DependencyObject d, DependencyPropertyChangedEventArgs e) {
            InlineTimePicker dateTimePicker = (InlineTimePicker)d;


            dateTimePicker.MinTime = dateTimePicker.MinTime;
        }

        private static void OnMaxTimeChanged(DependencyObject d, DependencyPropertyChangedEventArgs e) {
            InlineTimePicker dateTimePicker = (InlineTimePicker)d;
            dateTimePicker.MaxTime = dateTimePicker.MaxTime;
        }


        /// <summary>
        /// Rebuilds the time from the hour and minute with zero seconds and sends it through
        /// ChangeSelectedTime, which clamps it and raises SelectedTimeChanged if it differs from
        /// the current value.
        /// </summary>
        private static void On24HourDayChanged(DependencyObject d, DependencyPropertyChangedEventArgs e) {
            InlineTimePicker dateTimePicker = (InlineTimePicker)d;
            dateTimePicker.ChangeSelectedTime(new TimeSpan(dateTimePicker.SelectedHour, dateTimePicker.SelectedMinute, 0));

        }

        /// <summary>
        /// Rebuilds SelectedTime, then formats the hour box with two digits. In 12-hour mode 0
        /// shows "12", 12 shows "12", 15 shows "03" and 9 shows "09". Before the template is
        /// applied the box is null, so only the time is updated.
        /// </summary>
        private static void OnSelectedHourChanged(DependencyObject d, DependencyPropertyChangedEventArgs e) {
            InlineTimePicker dateTimePicker = (InlineTimePicker)d;

            TimeSpan timeSelected = new TimeSpan(dateTimePicker.SelectedHour, dateTimePicker.SelectedMinute, 0);

            dateTimePicker.SelectedTime = DateTimeUtil.ValidateSeconds(timeSelected);

            if (dateTimePicker._hourTextBox == null) return;

            if (dateTimePicker.Display24Hour) {
                dateTimePicker._hourTextBox.Text = dateTimePicker.SelectedHour.ToString("00");
            } else {
                if (dateTimePicker.SelectedHour == 0) {
                    // 0 is 12am
                    dateTimePicker._hourTextBox.Text = "12";
                } else {
                    if (dateTimePicker.SelectedHour > 12) {
                        // convert to 12 hour
                        dateTimePicker._hourTextBox.Text = (dateTimePicker.SelectedHour - 12).ToString("00");
                    } else {
                        dateTimePicker._hourTextBox.Text = dateTimePicker.SelectedHour.ToString("00");
                    }
                }
            }

        }

        /// <summary>
        /// Writes the minute with two digits, so 5 shows "05". Writing the text fires
        /// Minutes_ValuesChanged, which parses it back.
        /// </summary>
        private static void OnSelectedMinuteChanged(DependencyObject d, DependencyPropertyChangedEventArgs e) {
            InlineTimePicker dateTimePicker = (InlineTimePicker)d;
            dateTimePicker.SelectedTime = new TimeSpan(dateTimePicker.SelectedHour, dateTimePicker.SelectedMinute, 0);
            if (dateTimePicker._minuteTextBox != null) {
                dateTimePicker._minuteTextBox.Text = dateTimePicker.SelectedMinute.ToString("00");

            }
        }


        /// <summary>
        /// Hooks the buttons and text boxes found in the template. The hour and minute boxes filter
        /// typed characters through ValidateInteger, and the boxes are kept in fields so that the
        /// value callbacks can write their text.
        /// </summary>
        public override void OnApplyTemplate() {
            base.OnApplyTemplate();
            ButtonBase button = this.GetTemplateChild("PART_MinuteDown") as ButtonBase;
            if (button != null) {
                button.Click += MinuteDown_Clicked;
            }
            button = this.GetTemplateChild("PART_HourUp") as ButtonBase;
            if (button != null) {
                button.Click += HourUp_Clicked;
            }
            button = this.GetTemplateChild("PART_MinuteUp") as ButtonBase;
            if (button != null) {
                button.Click += MinuteUp_Clicked;
            }
            button = this.GetTemplateChild("PART_HourDown") as ButtonBase;
            if (button != null) {
                button.Click += HourDown_Clicked;
            }
            this._hourTextBox = this.GetTemplateChild("PART_Hours") as TextBox;
            if (this._hourTextBox != null) {
                this._hourTextBox.PreviewTextInput += this.ValidateInteger;
                this._hourTextBox.KeyDown += TextBox_KeyDown;
                this._hourTextBox.TextChanged += Hour_ValuesChanged;
            }

            this._minuteTextBox = this.GetTemplateChild("PART_Minutes") as TextBox;
            if (this._minuteTextBox != null) {
                this._minuteTextBox.PreviewTextInput += this.ValidateInteger;
                this._minuteTextBox.KeyDown += TextBox_KeyDown;
                // Each box turns typed text back into its value.
                this._minuteTextBox.TextChanged += Minutes_ValuesChanged;
            }

            this._amPmButton = this.GetTemplateChild("PART_AmPm") as ButtonBase;
            if (this._amPmButton != null) {
                this._amPmButton.Click += AmPmButton_Click;

            }


        }

        /// <summary>
        /// The early return compares the value before clamping. The event's NewTime is read back
        /// from SelectedTime after the set, so it carries the clamped and coerced value.
        /// </summary>
        private void ChangeSelectedTime(TimeSpan newTime) {

            if (this.SelectedTime == newTime) {
                return;
            }
            if(newTime < MinTime) {
                newTime = MinTime;
            }
            if (newTime > MaxTime) {
                newTime = MaxTime;
            }

            TimeSpan oldTime = this.SelectedTime;
            this.SelectedTime = newTime;

            this.RaiseSelectedTimeChanged(oldTime, this.SelectedTime);


        }
        /// <summary>
        /// When the minute would go below zero, it wraps to 60 minus the interval and the hour
        /// steps back. For example, with an interval of 15 and minute 10, the minute becomes 45 and
        /// hour 0 becomes 23. Each set of SelectedHour or SelectedMinute already rebuilds
        /// SelectedTime through its callback.
        /// </summary>
        private void MinuteDown_Clicked(object sender, RoutedEventArgs e) {
            if (this.SelectedMinute >= this.MinuteInterval) {
                this.SelectedMinute = this.SelectedMinute - this.MinuteInterval;
            } else {
                this.SelectedMinute = 60 - MinuteInterval;
                if (this.SelectedHour == 0) {
                    this.SelectedHour = 23;
                } else {
                    this.SelectedHour = this.SelectedHour - 1;
                }
                this.SelectedTime = new TimeSpan(this.SelectedHour, this.SelectedMinute, 0);
            }
        }

        /// <summary>
        /// Steps the hour up, wrapping 23 to 0; the minute is kept.
        /// </summary>
        private void HourUp_Clicked(object sender, RoutedEventArgs e) {
            if (this.SelectedHour < 23) {
                this.SelectedHour = this.SelectedHour + 1;
            } else {
                this.SelectedHour = 0;
            }
            this.SelectedTime = new TimeSpan(this.SelectedHour, this.SelectedMinute, 0);
        }

        /// <summary>
        /// A step that would pass 59 resets the minute to 0 rather than carrying the remainder, and
        /// advances the hour, wrapping 23 to 0. For example, with an interval of 15, minute 50
        /// becomes 0 and hour 23 becomes 0.
        /// </summary>
        private void MinuteUp_Clicked(object sender, RoutedEventArgs e) {
            if (this.SelectedMinute + this.MinuteInterval <= 59) {
                this.SelectedMinute = this.SelectedMinute + this.MinuteInterval;
            } else {
                this.SelectedMinute = 0;
                if (this.SelectedHour == 23) {
                    this.SelectedHour = 0;
                } else {
                    this.SelectedHour = this.SelectedHour + 1;
                }
            }

        }

        /// <summary>
        /// Steps the hour down, wrapping 0 to 23; the minute is kept.
        /// </summary>
        private void HourDown_Clicked(object sender, RoutedEventArgs e) {
            if (this.SelectedHour > 0) {
                this.SelectedHour = this.SelectedHour - 1;
            } else {
                this.SelectedHour = 23;
            }
            this.SelectedTime = new TimeSpan(this.SelectedHour, this.SelectedMinute, 0);
        }

        private void Hour_ValuesChanged(object sender, EventArgs e) {
            if (this._isMinuteTextChange)
                return;

            decimal v;
            // Text that does not parse leaves the values as they are. A parsed number is truncated
            // to an int. For example, in 12-hour mode with SelectedHour 15, typing "4" gives 4 %
            // 12 + 12 = 16; with SelectedHour 9, typing "12" gives 0 + 0 = 0.
            if (decimal.TryParse(this._hourTextBox.Text, out v)) {
                // The 12-hour form shows 0 as "12" and 13 to 23 less 12, so its text is read back
                // into the half of the day the time is in.
                this.SelectedHour = this.Display24Hour ? (int)v : (int)v % 12 + (this.SelectedHour >= 12 ? 12 : 0);
                this.SelectedTime = new TimeSpan(this.SelectedHour, this.SelectedMinute, 0);
            }
        }

        /// <summary>
        /// Marks a typed character handled, so the box never receives it, when the character does
        /// not parse as a decimal. Digits pass and letters are dropped.
        /// </summary>
        private void ValidateInteger(object sender, TextCompositionEventArgs e) {
            decimal val;
            e.Handled = !Decimal.TryParse(e.Text, out val);

        }

        /// <summary>
        /// The minute becomes whatever DateTimeUtil.GetMinuteValue3 returns for the truncated
        /// number. The flag is raised for the duration and cleared afterwards.
        /// </summary>
        private void Minutes_ValuesChanged(object sender, EventArgs e) {
            this._isMinuteTextChange = true;

            decimal v;
            if (decimal.TryParse(this._minuteTextBox.Text, out v)) {
                this.SelectedMinute = DateTimeUtil.GetMinuteValue3((int)v);

                this.SelectedTime = new TimeSpan(this.SelectedHour, this.SelectedMinute, 0);
            }

            this._isMinuteTextChange = false;

        }

        /// <summary>
        /// Moves the hour to the other half of the day: 9 becomes 21, 21 becomes 9 and 12 becomes
        /// 0.
        /// </summary>
        private void AmPmButton_Click(object sender, RoutedEventArgs e) {
            if (this.SelectedHour >= 12) {
                this.SelectedHour = this.SelectedHour - 12;
            } else {
                this.SelectedHour = this.SelectedHour + 12;
            }
            this.SelectedTime = new TimeSpan(this.SelectedHour, this.SelectedMinute, 0);
        }

        /// <summary>
        /// Allow cut, copy, and paste key combinations, and allow the user to
        /// cancel an edit with the ESC key.
        /// </summary>
        private bool IsKeyAllowed(Key key) {
            return
                key != Key.Space && //Ignore space, accentkeys has this in it already.
                (((Keyboard.Modifiers & ModifierKeys.Control) != ModifierKeys.None) ||
                key == Key.Escape ||
                key == Key.Back ||
                key == Key.Down ||
                key == Key.Up ||
                key == Key.End ||
                key == Key.Left ||
                key == Key.Right ||
                key == Key.Tab);
        }

        private void TextBox_KeyDown(object sender, KeyEventArgs e) {

        }

        private void TextBox_PreviewTextInput(object sender, TextCompositionEventArgs e) {

        }

        protected override void OnGotFocus(RoutedEventArgs e) {
            base.OnGotFocus(e);
        }

        /// <summary>
        /// When focus moves to an element whose logical parent is a TextBox, focus is sent to the
        /// hour box instead and the event is marked handled. Once the hour box has focus, the early
        /// return lets later focus moves go through. Each call also writes the new focus target to
        /// the console.
        /// </summary>
        protected override void OnPreviewGotKeyboardFocus(KeyboardFocusChangedEventArgs e) {
            Console.WriteLine($"OnPreviewGotKeyboardFocus: {e.NewFocus}");
            if (this._hourTextBox == null)
                return;

            //when clicked, the textbox will lose it focus again right away. This is how we make it sure it will get back the focus and highlight the text
            if (this._hourTextBox.IsFocused)
                return;

            var focus = (e.NewFocus as FrameworkElement)?.Parent as TextBox;
            if (focus != null) {
                this._hourTextBox.Focus();
                e.Handled = true;
            }

        }

        /// <summary>
        /// The event bubbles from this control up through its ancestors, carrying the time before
        /// and after the change.
        /// </summary>
        private void RaiseSelectedTimeChanged(TimeSpan oldTime, TimeSpan newTime) {
            TimeSelectedChangedRoutedEventArgs args = new TimeSelectedChangedRoutedEventArgs(InlineTimePicker.SelectedTimeChangedEvent);

            args.OldTime = oldTime;

            args.NewTime = newTime;

            this.RaiseEvent(args);
        }

    }

    public delegate void TimeSelectedChangedEventHandler(object sender, TimeSelectedChangedRoutedEventArgs e);

    /// <summary>
    /// Carries the old and new times for SelectedTimeChanged; both are set by the raiser after
    /// construction.
    /// </summary>
    public class TimeSelectedChangedRoutedEventArgs : RoutedEventArgs {
        private TimeSpan _newTime;
        private TimeSpan _oldTime;

        public TimeSpan NewTime {
            get {
                return this._newTime;
            }
            set {
                this._newTime = value;
            }
        }

        public TimeSpan OldTime {
            get {
                return this._oldTime;
            }
            set {
                this._oldTime = value;
            }
        }

        public TimeSelectedChangedRoutedEventArgs(RoutedEvent routedEvent) : base(routedEvent) {
        }
    }
}
