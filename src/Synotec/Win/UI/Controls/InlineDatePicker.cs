/*
 * Provides a WPF control that edits a date through three template text boxes for month, day and
 * year, plus up and down buttons for each part. SelectedDate is the single source of truth: it is
 * coerced into the MinDate to MaxDate range, and its change callback mirrors it into SelectedYear,
 * SelectedMonth and SelectedDay, copies it into the cached _day, _month and _year fields, rewrites
 * the boxes and raises the bubbling SelectedDateChanged event. Edits flow the other way when a box
 * loses focus: ReadFromControls parses all three boxes, clamps them into a valid date and assigns
 * SelectedDate. Setting SelectedDay, SelectedMonth, SelectedYear or SelectedMonthText also
 * rebuilds SelectedDate, clamping the day to the target month. Arrow keys move the caret between
 * boxes in month, day, year order, wrapping at both ends.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Media;
using Synotec.Win.Utils;
using Synotec.Common.Utils;
using ServiceStack.Text;
using Key = System.Windows.Input.Key;

namespace Synotec.Win.UI.Controls
{
    /// <summary>
    /// Each named part is looked up in OnApplyTemplate, and each button is wired only when the
    /// template supplies it.
    /// </summary>
    [TemplatePart(Name = "PART_DayUp", Type = typeof(ButtonBase))]
    [TemplatePart(Name = "PART_MonthDown", Type = typeof(ButtonBase))]
    [TemplatePart(Name = "PART_Month", Type = typeof(TextBox))]
    [TemplatePart(Name = "PART_Day", Type = typeof(TextBox))]
    [TemplatePart(Name = "PART_DayDown", Type = typeof(ButtonBase))]
    [TemplatePart(Name = "PART_Year", Type = typeof(TextBox))]
    [TemplatePart(Name = "PART_YearUp", Type = typeof(ButtonBase))]
    [TemplatePart(Name = "PART_YearDown", Type = typeof(ButtonBase))]
    [TemplatePart(Name = "PART_MonthUp", Type = typeof(ButtonBase))]
    public class InlineDatePicker : Control
    {
        /// <summary>
        /// Working copy of the date parts between reading the boxes and writing them;
        /// WriteToControls renders from these fields rather than from SelectedDate, so they must be
        /// refreshed first, as WriteItemToControl does.
        /// </summary>
        private int _day;
        private int _month;
        /// <summary>
        /// Set by IsValidDirectionalKey for the key being handled: _nextIndex is 1 for Down or
        /// Right, _previousIndex is 1 for Up or Left, and both are 0 otherwise.
        /// </summary>
        private int _nextIndex;
        private int _previousIndex;
        /// <summary>
        /// Index of the box that last received keyboard focus (0 month, 1 day, 2 year); OnGotFocus
        /// sends focus back there, and the default 0 makes the month box the first target.
        /// </summary>
        private int _selectedIndex;
        private int _year;
        private TextBox _day_TxtBox;
        private TextBox _month_TxtBox;
        private TextBox _year_TxtBox;
        private TextBox _focused_TxtBox;

        /// <summary>
        /// Full month names in the culture that is current when the type initializes, indexed 0 to
        /// 11, used for prefix matching in SelectedMonthText.
        /// </summary>
        private static readonly List<string> MonthStringList;

        public static readonly DependencyProperty ButtonBrushProperty =
            DependencyProperty.Register("ButtonBrush", typeof(Brush), typeof(InlineDatePicker),
                new UIPropertyMetadata(UIUtils.ToBrush("#DBFFFFFF")));

        /// <summary>
        /// Changing either bound re-runs CoerceSelectedDate so the current date is pulled into the
        /// new range, then refreshes the boxes.
        /// </summary>
        public static readonly DependencyProperty MinDateProperty =
            DependencyProperty.Register("MinDate", typeof(DateTime), typeof(InlineDatePicker),
                new UIPropertyMetadata(DateTime.MinValue, (sender, e) =>
                {
                    var datePicker = (InlineDatePicker)sender;
                    datePicker.CoerceValue(SelectedDateProperty);
                    WriteItemToControl(datePicker);
                }));

        public static readonly DependencyProperty MaxDateProperty =
            DependencyProperty.Register("MaxDate", typeof(DateTime), typeof(InlineDatePicker),
                new UIPropertyMetadata(DateTime.MaxValue, (sender, e) =>
                {
                    var datePicker = (InlineDatePicker)sender;
                    datePicker.CoerceValue(SelectedDateProperty);
                    WriteItemToControl(datePicker);
                }));

        /// <summary>
        /// The default SystemTime.Now is read once while the type's static fields initialize, so
        /// every instance without an explicit value starts from that same moment rather than from
        /// its own creation time; the day, month and year defaults work the same way.
        /// </summary>
        public static readonly DependencyProperty SelectedDateProperty =
            DependencyProperty.Register("SelectedDate", typeof(DateTime), typeof(InlineDatePicker),
                new UIPropertyMetadata(SystemTime.Now, OnSelectedDateChanged, CoerceSelectedDate));

        public static readonly DependencyProperty SelectedDayProperty =
            DependencyProperty.Register("SelectedDay", typeof(int), typeof(InlineDatePicker),
                new UIPropertyMetadata(SystemTime.Now.Day, (sender, e) =>
                 {
                     // Day values above the month length are cut to the last day, e.g. 31 in April
                     // 2024 becomes 2024-04-30; the result goes through SelectedDate, so coercion
                     // and the change event still apply.
                     var selectedDate = ((InlineDatePicker)sender).SelectedDate;
                     var newValue = (int)e.NewValue;
                     var daysInMonth = DateTime.DaysInMonth(selectedDate.Year, selectedDate.Month);

                     if (newValue > daysInMonth)
                         newValue = daysInMonth;

                     ((InlineDatePicker)sender).SelectedDate = new DateTime(selectedDate.Year, selectedDate.Month, newValue);
                 }));

        public static readonly DependencyProperty SelectedMonthProperty =
            DependencyProperty.Register("SelectedMonth", typeof(int), typeof(InlineDatePicker),
                new UIPropertyMetadata(SystemTime.Now.Month, (sender, e) =>
                 {
                     var selectedDate = ((InlineDatePicker)sender).SelectedDate;
                     var newValue = (int)e.NewValue;
                     // The day is shortened to fit the target month before the date is built: from
                     // 2023-01-31, setting month 2 gives DaysInMonth(2023, 2) = 28, so the result
                     // is 2023-02-28 instead of an invalid date.
                     var daysInMonth = DateTime.DaysInMonth(selectedDate.Year, newValue);

                     if (selectedDate.Day > daysInMonth)
                         selectedDate = new DateTime(selectedDate.Year, selectedDate.Month, daysInMonth);

                     ((InlineDatePicker)sender).SelectedDate = new DateTime(selectedDate.Year, newValue, selectedDate.Day);
                 }));

        public static readonly DependencyProperty SelectedMonthTextProperty =
            DependencyProperty.Register("SelectedMonthText", typeof(string), typeof(InlineDatePicker),
                new UIPropertyMetadata("", (sender, e) =>
                 {
                     if (e.NewValue == e.OldValue || e.NewValue == null) return;

                     var value = ((string)e.NewValue).ToLower();

                     // Matching is case-insensitive on the start of the name and the first hit
                     // wins, so "ma" selects March (index 2, month 3) before May; text that
                     // matches no month leaves SelectedMonth unchanged.
                     var monthIndex = MonthStringList.FindIndex(m => m.ToLower().StartsWith(value));

                     if (monthIndex == -1) return;

                     ((InlineDatePicker)sender).SelectedMonth = monthIndex + 1;
                 }));

        public static readonly DependencyProperty SelectedYearProperty =
            DependencyProperty.Register("SelectedYear", typeof(int), typeof(InlineDatePicker),
                new UIPropertyMetadata(SystemTime.Now.Year, (sender, e) =>
                 {
                     var selectedDate = ((InlineDatePicker)sender).SelectedDate;
                     var newValue = (int)e.NewValue;
                     // Same day clamping as for months, needed for leap days: from 2024-02-29,
                     // setting year 2023 gives 28 days, so the result is 2023-02-28.
                     var daysInMonth = DateTime.DaysInMonth(newValue, selectedDate.Month);

                     if (selectedDate.Day > daysInMonth)
                         selectedDate = new DateTime(selectedDate.Year, selectedDate.Month, daysInMonth);

                     ((InlineDatePicker)sender).SelectedDate = new DateTime(newValue, selectedDate.Month, selectedDate.Day);
                 }));

        public static readonly RoutedEvent SelectedDateChangedEvent;

        /// <summary>
        /// Set while ReadFromControls assigns SelectedDate; that assignment runs the change
        /// callback and rewrites the boxes, and the flag makes any ReadFromControls reached
        /// meanwhile return at once.
        /// </summary>
        private bool _ignore;

        public Brush ButtonBrush
        {
            get => (Brush)GetValue(ButtonBrushProperty);
            set => SetValue(ButtonBrushProperty, value);
        }

        public DateTime MinDate
        {
            get => (DateTime)GetValue(MinDateProperty);
            set => SetValue(MinDateProperty, value);
        }

        public DateTime MaxDate
        {
            get => (DateTime)GetValue(MaxDateProperty);
            set => SetValue(MaxDateProperty, value);
        }

        public DateTime SelectedDate
        {
            get => (DateTime)GetValue(SelectedDateProperty);
            set => SetValue(SelectedDateProperty, value);
        }

        /// <summary>
        /// Max is applied before Min, so if MinDate is later than MaxDate the result is MinDate.
        /// Example: with MaxDate 2020-12-31, an input of 2021-05-01 becomes 2020-12-31.
        /// </summary>
        private static object CoerceSelectedDate(DependencyObject sender, object value)
        {
            var result = (DateTime)value;
            var datePicker = (InlineDatePicker)sender;

            if (result > datePicker.MaxDate)
            {
                result = datePicker.MaxDate;
            }

            if (result < datePicker.MinDate)
            {
                result = datePicker.MinDate;
            }

            // Limit the date to february 1582
            if (result.Month == 2 && result.Year == 1582)
            {
                // Any date in that month collapses to its first day, e.g. 1582-02-20 becomes
                // 1582-02-01; this runs after the range checks, so the result can fall below a
                // MinDate that lies later in that month.
                result = new DateTime(1582, 2, 1);
            }

            return result;
        }

        /// <summary>
        /// SetCurrentValue updates the three part properties without replacing any binding set on
        /// them. Each write runs that property's own callback, which sets SelectedDate to the value
        /// it already holds, so the date does not change again.
        /// </summary>
        private static void OnSelectedDateChanged(DependencyObject sender, DependencyPropertyChangedEventArgs e)
        {
            var datePicker = (InlineDatePicker)sender;
            var newDate = (DateTime)e.NewValue;

            datePicker.SetCurrentValue(SelectedYearProperty, newDate.Year);
            datePicker.SetCurrentValue(SelectedMonthProperty, newDate.Month);
            datePicker.SetCurrentValue(SelectedDayProperty, newDate.Day);

            // The boxes are rewritten before the event is raised, so handlers see the control
            // already showing the new date.
            WriteItemToControl(datePicker);
            datePicker.RaiseSelectedDateChanged((DateTime)e.NewValue, (DateTime)e.OldValue);
        }

        public int SelectedDay
        {
            get => (int)GetValue(SelectedDayProperty);
            set => SetValue(SelectedDayProperty, value);
        }

        public int SelectedMonth
        {
            get => (int)GetValue(SelectedMonthProperty);
            set => SetValue(SelectedMonthProperty, value);
        }

        public string SelectedMonthText
        {
            get => (string)GetValue(SelectedMonthTextProperty);
            set => SetValue(SelectedMonthTextProperty, value);
        }

        public int SelectedYear
        {
            get => (int)GetValue(SelectedYearProperty);
            set => SetValue(SelectedYearProperty, value);
        }

        /// <summary>
        /// Backed by the routed SelectedDateChangedEvent; because it bubbles, handlers can also be
        /// attached on ancestors.
        /// </summary>
        public event DateSelectedChangedEventHandler SelectedDateChanged
        {
            add => AddHandler(SelectedDateChangedEvent, value);
            remove => RemoveHandler(SelectedDateChangedEvent, value);
        }

        /// <summary>
        /// Registers the bubbling routed event, points the default style key at this type so its
        /// theme style supplies the template, and builds the month name list.
        /// </summary>
        static InlineDatePicker()
        {
            SelectedDateChangedEvent = EventManager.RegisterRoutedEvent("SelectedDateChanged", RoutingStrategy.Bubble, typeof(DateSelectedChangedEventHandler), typeof(InlineDatePicker));
            DefaultStyleKeyProperty.OverrideMetadata(typeof(InlineDatePicker), new FrameworkPropertyMetadata(typeof(InlineDatePicker)));

            MonthStringList = new List<string>();

            for (var i = 1; i <= 12; i++)
            {
                MonthStringList.Add(new DateTime(2016, i, 1).ToString("MMMM"));
            }
        }

        public InlineDatePicker()
        {
        }

        /// <summary>
        /// Handlers are removed from the previous boxes before the fields are replaced, so a
        /// reapplied template leaves no subscription on old parts and none twice on the new ones.
        /// The final WriteItemToControl fills the new boxes from SelectedDate.
        /// </summary>
        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();

            SubscribeTextBoxEvents(false);

            _day_TxtBox = GetTemplateChild("PART_Day") as TextBox;
            _month_TxtBox = GetTemplateChild("PART_Month") as TextBox;
            _year_TxtBox = GetTemplateChild("PART_Year") as TextBox;

            SubscribeTextBoxEvents(true);

            var dayUpButton = GetTemplateChild("PART_DayUp") as ButtonBase;
            if (dayUpButton != null) dayUpButton.Click += OnDayUpClick;

            var dayDownButton = GetTemplateChild("PART_DayDown") as ButtonBase;
            if (dayDownButton != null) dayDownButton.Click += OnDayDownClick;

            var monthUpButton = GetTemplateChild("PART_MonthUp") as ButtonBase;
            if (monthUpButton != null) monthUpButton.Click += OnMonthUpClick;

            var monthDownButton = GetTemplateChild("PART_MonthDown") as ButtonBase;
            if (monthDownButton != null) monthDownButton.Click += OnMonthDownClick;

            var yearUpButton = GetTemplateChild("PART_YearUp") as ButtonBase;
            if (yearUpButton != null) yearUpButton.Click += OnYearUpClick;

            var yearDownButton = GetTemplateChild("PART_YearDown") as ButtonBase;
            if (yearDownButton != null) yearDownButton.Click += OnYearDownClick;

            WriteItemToControl(this);
        }

        /// <summary>
        /// AddMonths keeps the day where possible and otherwise uses the month's last day, so
        /// 2023-01-31 steps to 2023-02-28; the result is still coerced. Focusing and selecting the
        /// box afterwards lets typing replace the month at once.
        /// </summary>
        private void OnMonthUpClick(object sender, RoutedEventArgs e)
        {
            SelectedDate = SelectedDate.AddMonths(1);
            _month_TxtBox?.Focus();
            _month_TxtBox?.SelectAll();
        }

        private void OnDayUpClick(object sender, RoutedEventArgs e)
        {
            // Day steps cross month and year borders because they go through DateTime.AddDays,
            // e.g. 2023-12-31 steps up to 2024-01-01.
            SelectedDate = SelectedDate.AddDays(1);
            _day_TxtBox?.Focus();
            _day_TxtBox?.SelectAll();
        }

        private void OnDayDownClick(object sender, RoutedEventArgs e)
        {
            SelectedDate = SelectedDate.AddDays(-1);
            _day_TxtBox?.Focus();
            _day_TxtBox?.SelectAll();
        }

        private void OnMonthDownClick(object sender, RoutedEventArgs e)
        {
            SelectedDate = SelectedDate.AddMonths(-1);
            _month_TxtBox?.Focus();
            _month_TxtBox?.SelectAll();
        }

        private void OnYearUpClick(object sender, RoutedEventArgs e)
        {
            // AddYears moves a leap day to February 28, so 2024-02-29 steps up to 2025-02-28.
            SelectedDate = SelectedDate.AddYears(1);
            _year_TxtBox?.Focus();
            _year_TxtBox?.SelectAll();
        }

        private void OnYearDownClick(object sender, RoutedEventArgs e)
        {
            SelectedDate = SelectedDate.AddYears(-1);
            _year_TxtBox?.Focus();
            _year_TxtBox?.SelectAll();
        }

        /// <summary>
        /// A typed value reaches SelectedDate only when focus leaves its box, including when the
        /// arrow keys move to another box.
        /// </summary>
        private void OnTextBoxLostFocus(object sender, RoutedEventArgs e)
        {
            ReadFromControls();
        }

        private void NumberValidationTextBox(object sender, TextCompositionEventArgs e)
        {
            // Handled = true drops the typed text whenever ParseIntSafe with fallback -1 yields
            // -1; the month box uses a separate handler with the same test.
            e.Handled = e.Text.ParseIntSafe(-1) == -1;
        }

        private void NumberValidationTextBoxMonth(object sender, TextCompositionEventArgs e)
        {
            e.Handled = e.Text.ParseIntSafe(-1) == -1;
        }

        private static string ReadControl(TextBox control, string originalValue)
        {
            // Returns the box text when ParseIntSafe with fallback -1 gives anything but -1, and
            // otherwise the caller's current value as a string. The caller parses the result again
            // with the current value as fallback, so an unparseable box keeps the old part.
            var parsedString = control.Text.ParseIntSafe(-1);

            return parsedString == -1 ? originalValue : control.Text;
        }

        /// <summary>
        /// Besides the bool result, this resets and sets _nextIndex and _previousIndex, which the
        /// key handlers read right after; Up and Down count as well as Left and Right.
        /// </summary>
        private bool IsValidDirectionalKey(Key key)
        {
            _nextIndex = 0;
            _previousIndex = 0;

            if (key == Key.Down || key == Key.Right)
            {
                _nextIndex = 1;
                return true;
            }

            if (key != Key.Up && key != Key.Left) return false;

            _previousIndex = 1;
            return true;
        }

        /// <summary>
        /// Moves to a neighbour box only at the text edges: Left or Up with the caret at 0 goes to
        /// the month box with the caret at its end, and Right or Down with the caret after the last
        /// character goes to the year box at its start. Elsewhere the key is left to the box.
        /// </summary>
        private void Day_TxtBox_OnKeyDown(object sender, KeyEventArgs e)
        {
            if (!IsValidDirectionalKey(e.Key))
            {
                return;
            }

            if (_previousIndex == 1 && _day_TxtBox.SelectionStart == 0)
            {
                _day_TxtBox.SelectionLength = 0;
                _month_TxtBox.Focus();
                _month_TxtBox.SelectionStart = _month_TxtBox.Text.Length;
            }
            else
            {
                if (_nextIndex != 1 || _day_TxtBox.SelectionStart != (_day_TxtBox.Text.Length)) return;
                _day_TxtBox.SelectionLength = 0;
                _year_TxtBox.Focus();
                _year_TxtBox.SelectionStart = 0;
            }
        }

        /// <summary>
        /// Month is the first box: Left or Up at its start wraps to the end of the year box, and
        /// Right or Down at its end goes to the day box.
        /// </summary>
        private void Month_TxtBox_OnKeyDown(object sender, KeyEventArgs e)
        {
            if (!IsValidDirectionalKey(e.Key))
            {
                return;
            }

            if (_previousIndex == 1 && _month_TxtBox.SelectionStart == 0)
            {
                _month_TxtBox.SelectionLength = 0;
                _year_TxtBox.Focus();
                _year_TxtBox.SelectionStart = _year_TxtBox.Text.Length;
            }
            else
            {
                if (_nextIndex != 1 || _month_TxtBox.SelectionStart != (_month_TxtBox.Text.Length)) return;
                _month_TxtBox.SelectionLength = 0;
                _day_TxtBox.Focus();
                _day_TxtBox.SelectionStart = 0;
            }
        }

        /// <summary>
        /// Year is the last box: Right or Down at its end wraps to the month box, and Left or Up at
        /// its start goes back to the end of the day box.
        /// </summary>
        private void Year_TxtBox_OnKeyDown(object sender, KeyEventArgs e)
        {
            if (!IsValidDirectionalKey(e.Key))
            {
                return;
            }

            if (_previousIndex == 1 && _year_TxtBox.SelectionStart == 0)
            {
                _year_TxtBox.SelectionLength = 0;
                _day_TxtBox.Focus();
                _day_TxtBox.SelectionStart = _day_TxtBox.Text.Length;
            }
            else
            {
                if (_nextIndex != 1 || _year_TxtBox.SelectionStart != (_year_TxtBox.Text.Length)) return;
                _year_TxtBox.SelectionLength = 0;
                _month_TxtBox.Focus();
                _month_TxtBox.SelectionStart = 0;
            }
        }

        /// <summary>
        /// Forwards focus that lands on the control itself to the box remembered in _selectedIndex,
        /// with the caret at its start.
        /// </summary>
        protected override void OnGotFocus(RoutedEventArgs e)
        {
            switch (_selectedIndex)
            {
                case 0:
                    _month_TxtBox.Focus();
                    _month_TxtBox.SelectionStart = 0;
                    break;

                case 1:
                    _day_TxtBox.Focus();
                    _day_TxtBox.SelectionStart = 0;
                    break;

                case 2:
                    _year_TxtBox.Focus();
                    _year_TxtBox.SelectionStart = 0;
                    break;
            }
        }

        /// <summary>
        /// Runs before focus moves to any element inside the control and records which box is about
        /// to gain focus; focus going to anything other than the three boxes leaves _selectedIndex
        /// unchanged.
        /// </summary>
        protected override void OnPreviewGotKeyboardFocus(KeyboardFocusChangedEventArgs e)
        {
            if (e.NewFocus == _month_TxtBox)
            {
                _selectedIndex = 0;
            }

            if (e.NewFocus == _day_TxtBox)
            {
                _selectedIndex = 1;
            }

            if (e.NewFocus == _year_TxtBox)
            {
                _selectedIndex = 2;
            }

            _focused_TxtBox = e.NewFocus as TextBox;
        }

        /// <summary>
        /// The null checks let this run before any template is applied and when parts are missing.
        /// Every box commits through OnTextBoxLostFocus; the month box has its own input filter and
        /// key handler, while day and year share the numeric filter.
        /// </summary>
        private void SubscribeTextBoxEvents(bool subscribe)
        {
            if (_month_TxtBox != null)
            {
                if (subscribe)
                {
                    _month_TxtBox.PreviewKeyDown += Month_TxtBox_OnKeyDown;
                    _month_TxtBox.PreviewTextInput += NumberValidationTextBoxMonth;
                    _month_TxtBox.LostFocus += OnTextBoxLostFocus;
                }
                else
                {
                    _month_TxtBox.PreviewKeyDown -= Month_TxtBox_OnKeyDown;
                    _month_TxtBox.PreviewTextInput -= NumberValidationTextBoxMonth;
                    _month_TxtBox.LostFocus -= OnTextBoxLostFocus;
                }
            }

            if (_day_TxtBox != null)
            {
                if (subscribe)
                {
                    _day_TxtBox.PreviewKeyDown += Day_TxtBox_OnKeyDown;
                    _day_TxtBox.PreviewTextInput += NumberValidationTextBox;
                    _day_TxtBox.LostFocus += OnTextBoxLostFocus;
                }
                else
                {
                    _day_TxtBox.PreviewKeyDown -= Day_TxtBox_OnKeyDown;
                    _day_TxtBox.PreviewTextInput -= NumberValidationTextBox;
                    _day_TxtBox.LostFocus -= OnTextBoxLostFocus;
                }
            }

            if (_year_TxtBox != null)
            {
                if (subscribe)
                {
                    _year_TxtBox.PreviewKeyDown += Year_TxtBox_OnKeyDown;
                    _year_TxtBox.PreviewTextInput += NumberValidationTextBox;
                    _year_TxtBox.LostFocus += OnTextBoxLostFocus;
                }
                else
                {
                    _year_TxtBox.PreviewKeyDown -= Year_TxtBox_OnKeyDown;
                    _year_TxtBox.PreviewTextInput -= NumberValidationTextBox;
                    _year_TxtBox.LostFocus -= OnTextBoxLostFocus;
                }
            }
        }

        /// <summary>
        /// Clamps only to 1..31, not to the month length; ReadFromControls cuts the day to the real
        /// month length once all three parts are read, e.g. 31 in April becomes 30.
        /// </summary>
        public void SetDaySafe(int day)
        {
            day = day > 31 ? 31 : day; 
            day = day < 1 ? 1 : day;

            _day = day;
        }

        public void SetMonthSafe(int month)
        {
            month = month > 12 ? 12 : month; 
            month = month < 1 ? 1 : month;

            _month = month;
        }

        public void SetYearSafe(int year)
        {
            // Only the year is checked against the bounds; CoerceSelectedDate brings the full date
            // into range later, when SelectedDate is set.
            if (year < MinDate.Year) year = MinDate.Year;
            if (year > MaxDate.Year) year = MaxDate.Year;
            _year = year;
        }

        public Action ShiftTabAction { get; set; }

        /// <summary>
        /// Static so the property callbacks can call it; it copies SelectedDate into the cached
        /// parts and renders them.
        /// </summary>
        private static void WriteItemToControl(InlineDatePicker datePicker)
        {
            var selectedDate = datePicker.SelectedDate;

            datePicker._day = selectedDate.Day;
            datePicker._month = selectedDate.Month;
            datePicker._year = selectedDate.Year;

            datePicker.WriteToControls();
        }

        /// <summary>
        /// Reads day, month and year in that order but clamps the day only after month and year are
        /// known, since the valid day count depends on both. Example: boxes 31, 02 and 2023 give
        /// _day 31, _month 2 and _year 2023; DaysInMonth returns 28, so SelectedDate becomes
        /// 2023-02-28 before coercion. The closing WriteItemToControl runs after _ignore is
        /// cleared, so the boxes show the coerced date even when SelectedDate did not change and no
        /// callback ran.
        /// </summary>
        private void ReadFromControls()
        {
            if (_ignore || _day_TxtBox == null || _month_TxtBox == null || _year_TxtBox == null)
                return;

            _ignore = true;

            SetDaySafe(ReadControl(_day_TxtBox, _day.ToString()).ParseIntSafe(_day));
            SetMonthSafe(ReadControl(_month_TxtBox, _month.ToString()).ParseIntSafe(_month));
            SetYearSafe(ReadControl(_year_TxtBox, _year.ToString()).ParseIntSafe(_year));

            var daysInMonth = DateTime.DaysInMonth(_year, _month);
            if (_day > daysInMonth) _day = daysInMonth;

            SelectedDate = new DateTime(_year, _month, _day);

            _ignore = false;

            WriteItemToControl(this);
        }

        /// <summary>
        /// Day and month pass through WithPreNum before display, while the year is written as a
        /// plain integer; a missing box is skipped.
        /// </summary>
        private void WriteToControls()
        {
            if (_day_TxtBox != null)
            {
                _day_TxtBox.Text = _day.WithPreNum().ToString();
            }

            if (_month_TxtBox != null)
            {
                _month_TxtBox.Text = _month.WithPreNum().ToString();
            }

            if (_year_TxtBox != null)
            {
                _year_TxtBox.Text = _year.ToString();
            }
        }

        /// <summary>
        /// Packs the new and previous date into the args and raises them from this control, from
        /// where they bubble to ancestors.
        /// </summary>
        private void RaiseSelectedDateChanged(DateTime newDate, DateTime oldDate)
        {
            var args = new DateSelectedChangedRoutedEventArgs(SelectedDateChangedEvent)
            {
                NewDate = newDate,
                OldDate = oldDate,
                RoutedEvent = SelectedDateChangedEvent
            };

            RaiseEvent(args);
        }
    }

    public delegate void DateSelectedChangedEventHandler(object sender, DateSelectedChangedRoutedEventArgs e);

    /// <summary>
    /// Carries both dates, so handlers can compare the change without keeping their own copy of the
    /// previous value.
    /// </summary>
    public class DateSelectedChangedRoutedEventArgs : RoutedEventArgs
    {
        public DateTime NewDate { get; set; }

        public DateTime OldDate { get; set; }

        public DateSelectedChangedRoutedEventArgs(RoutedEvent routedEvent) : base(routedEvent)
        {
        }
    }
}
