/*
 * Wraps a native WPF TextBox, keeping Text, line count, length limit, read-only and tab-stop state
 * in fields. Once the box is attached, SetNativeProperty copies these fields onto it. Attach
 * pushes the stored values first and only then wires mouse, focus and text events. Typing flows
 * from the native TextChanged through optional phone, SSN or currency formatting into Text and the
 * TextChanged action. Focus changes go through OnEditStarted and OnEditEnded, which record the
 * page's single active editor and switch the previous one out of editing.
 */
namespace Synotec.Mobile.UI
{
  using System;
  using System.Linq;
  using System.Runtime.CompilerServices;
  using System.Windows;
  using System.Windows.Ink;
  using System.Windows.Input;
  using System.Windows.Media.Animation;
  using System.Windows.Controls;
  using Synotec.Win;
  using Synotec.Win.UI.Controls;

  public class VTextBox : VControl
  {
    private string Text_;
    public string Text
    {
      [MethodImpl(MethodImplOptions.NoInlining)]
      get
      {
        return this.Text_;
      }
      [MethodImpl(MethodImplOptions.NoInlining)]
      set
      {
        if (this.Text_ != value)
        {
          this.Text_ = value;
          this.SetNativeProperty();
        }
      }
    }

    private System.Action<VTextBox> TextChanged_;
    public System.Action<VTextBox> TextChanged
    {
      [MethodImpl(MethodImplOptions.NoInlining)]
      get
      {
        return this.TextChanged_;
      }
      [MethodImpl(MethodImplOptions.NoInlining)]
      set
      {
        this.TextChanged_ = value;
      }
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    public void OnTextChange(string
    newValue)
    {
      // Text is set first, so TextChanged handlers read the new value.
      this.Text = newValue;
      if (this.TextChanged != null)
      {
        this.TextChanged(this);
      }
    }

    private System.Action EditStarted_;
    public System.Action EditStarted
    {
      [MethodImpl(MethodImplOptions.NoInlining)]
      get
      {
        return this.EditStarted_;
      }
      [MethodImpl(MethodImplOptions.NoInlining)]
      set
      {
        this.EditStarted_ = value;
      }
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    public void OnEditStarted()
    {
      // Records this box as the page's active editor. The previous box's IsEditing is then set to
      // false by reflection on its native box's runtime type. If this box was already the active
      // editor, its own IsEditing is set to false.
      VTextBox editing = this.Page.ActiveEditor;
      this.Page.ActiveEditor = this;
      if (editing != null)
      {
        editing.ToNative().GetType().GetProperty("IsEditing").SetValue(editing.ToNative(), false);
      }
      if (this.EditStarted != null)
      {
        this.EditStarted();
      }
    }

    private System.Action EditEnded_;
    public System.Action EditEnded
    {
      [MethodImpl(MethodImplOptions.NoInlining)]
      get
      {
        return this.EditEnded_;
      }
      [MethodImpl(MethodImplOptions.NoInlining)]
      set
      {
        this.EditEnded_ = value;
      }
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    public void OnEditEnded()
    {
      // Clears the page's active editor, whichever box it holds.
      this.Page.ActiveEditor = null;
      if (this.EditEnded != null)
      {
        this.EditEnded();
      }
    }

    private string Placeholder_;
    private Func<VTextBox, string> PlaceholderFn_;
    public string Placeholder
    {
      [MethodImpl(MethodImplOptions.NoInlining)]
      get
      {
        // SetNativeProperty in this class has no Placeholder branch, so the name reaches only the
        // base override.
        return this.Placeholder_ = this.PlaceholderFn_ == null ? this.Placeholder_ : this.PlaceholderFn_(this);
      }
      [MethodImpl(MethodImplOptions.NoInlining)]
      set
      {
        if (this.Placeholder_ != value)
        {
          this.Placeholder_ = value;
          this.SetNativeProperty();
        }
      }
    }

    public Func<VTextBox, string> PlaceholderFn
    {
      [MethodImpl(MethodImplOptions.NoInlining)]
      get
      {
        return this.PlaceholderFn_;
      }
      [MethodImpl(MethodImplOptions.NoInlining)]
      set
      {
        this.PlaceholderFn_ = value;
      }
    }

    private VInputFormat InputFormat_;
    private Func<VTextBox, VInputFormat> InputFormatFn_;
    public VInputFormat InputFormat
    {
      [MethodImpl(MethodImplOptions.NoInlining)]
      get
      {
        // OnNativeTextChanged reads InputFormat_ directly. A result from InputFormatFn therefore
        // takes effect only after InputFormat has been read once.
        return this.InputFormat_ = this.InputFormatFn_ == null ? this.InputFormat_ : this.InputFormatFn_(this);
      }
      [MethodImpl(MethodImplOptions.NoInlining)]
      set
      {
        if (this.InputFormat_ != value)
        {
          this.InputFormat_ = value;
          this.SetNativeProperty();
        }
      }
    }

    public Func<VTextBox, VInputFormat> InputFormatFn
    {
      [MethodImpl(MethodImplOptions.NoInlining)]
      get
      {
        return this.InputFormatFn_;
      }
      [MethodImpl(MethodImplOptions.NoInlining)]
      set
      {
        this.InputFormatFn_ = value;
      }
    }

    private int Lines_;
    /// <summary>
    /// A value of 0 or 1 means a single line. SetNativeProperty derives the box's height and
    /// wrapping from this count.
    /// </summary>
    public int Lines
    {
      [MethodImpl(MethodImplOptions.NoInlining)]
      get
      {
        return this.Lines_;
      }
      [MethodImpl(MethodImplOptions.NoInlining)]
      set
      {
        if (this.Lines_ != value)
        {
          this.Lines_ = value;
          this.SetNativeProperty();
        }
      }
    }

    private int MaxLength_;
    public int MaxLength
    {
      [MethodImpl(MethodImplOptions.NoInlining)]
      get
      {
        return this.MaxLength_;
      }
      [MethodImpl(MethodImplOptions.NoInlining)]
      set
      {
        if (this.MaxLength_ != value)
        {
          this.MaxLength_ = value;
          this.SetNativeProperty();
        }
      }
    }

    private bool IsReadOnly_;
    /// <summary>
    /// A read-only box shows its text but starts no edit and reports no typing.
    /// </summary>
    public bool IsReadOnly
    {
      get
      {
        return this.IsReadOnly_;
      }
      set
      {
        if (this.IsReadOnly_ != value)
        {
          this.IsReadOnly_ = value;
          this.SetNativeProperty();
        }
      }
    }

    /// <summary>
    /// A box with a Tapped handler is tappable and shows a hand cursor.
    /// </summary>
    public bool CanTap
    {
      get
      {
        return this.Tapped != null;
      }
    }

    /// <summary>
    /// Raised after every native text change, read-only boxes included.
    /// </summary>
    public System.Action<VTextBox> AfterTextChange { get; set; }

    private bool IsTabStop_;
    public bool IsTabStop
    {
      get
      {
        return this.IsTabStop_;
      }
      set
      {
        if (this.IsTabStop_ != value)
        {
          this.IsTabStop_ = value;
          this.SetNativeProperty();
        }
      }
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    public System.Windows.Controls.TextBox ToNative()
    {
      // Null when the control is not a TextBox, as with VPasswordBox's PasswordBox. Attach and
      // SetNativeProperty then stop early.
      return this._control as System.Windows.Controls.TextBox;
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    public override void Attach(System.Windows.FrameworkElement
    element)
    {
      base.Attach(element);

      var native = this.ToNative();
      if (native == null)
      {
        return;
      }

      // Values set before Attach reach the box before its events are wired, so they raise no
      // change of their own.
      this.SetNativeProperty(nameof(Text));
      this.SetNativeProperty(nameof(Lines));
      this.SetNativeProperty(nameof(MaxLength));
      this.SetNativeProperty(nameof(IsReadOnly));
      this.SetNativeProperty(nameof(IsTabStop));

      // The tunnelling preview event is raised before the TextBox's own mouse handling, which can
      // mark the bubbling MouseUp as handled.
      native.PreviewMouseUp += this.OnNativeMouseUp;
      native.GotFocus += this.OnNativeGotFocus;
      native.LostFocus += this.OnNativeLostFocus;
      native.TextChanged += this.OnNativeTextChanged;
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    private void OnNativeMouseUp(object
    sender, System.Windows.Input.MouseButtonEventArgs
    e)
    {
      // A click focuses an editable box, which leads on to OnNativeGotFocus. This handler leaves a
      // read-only box unfocused.
      if (this.IsReadOnly == false)
      {
        ToNative().Focus();
      }
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    private void OnNativeGotFocus(object sender, System.Windows.RoutedEventArgs e)
    {
      if (this.IsReadOnly == false)
      {
        var native = this.ToNative();
        this.OnEditStarted();
        native.SelectAll();
        // While editing, a tappable box shows an arrow. Any other box has its cursor reset to
        // null, the inherited default.
        native.Cursor = this.CanTap ? System.Windows.Input.Cursors.Arrow : null;
      }
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    private void OnNativeLostFocus(object sender, System.Windows.RoutedEventArgs e)
    {
      var native = this.ToNative();
      this.OnEditEnded();
      // Runs for read-only boxes too, which never started an edit. OnEditEnded still clears the
      // active editor, and a tappable box gets the hand cursor back.
      native.Cursor = this.CanTap ? System.Windows.Input.Cursors.Hand : null;
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    private void OnNativeTextChanged(object sender, System.Windows.Controls.TextChangedEventArgs e)
    {
      // A read-only box skips formatting, Text and the TextChanged action. Text written into it by
      // SetNativeProperty therefore does not flow back into Text here.
      if (IsReadOnly == false)
      {
        var tb = this.ToNative();
        // The caret is captured before formatting and restored afterwards. The selection length
        // equals the old length minus the new length, and is never below zero. For example,
        // caret 3 in "5551" (length 4) gives end 7; if the formatted text is still 4 long, the
        // caret returns to 3 with nothing selected.
        var start = tb.CaretIndex;
        var end = start + tb.Text.Length;
        // Only these three formats rewrite the text. None, and any other value, leave it as typed.
        if (this.InputFormat_== VInputFormat.LocalPhone)
        {
          Synotec.Win.UI.Controls.TextBoxHelper.SetValue(tb, Synotec.Shared.PhoneNumberHelper.Normalize(tb.Text));
        }
        else if (this.InputFormat_== VInputFormat.SSN)
        {
          Synotec.Win.UI.Controls.TextBoxHelper.SetValue(tb, Synotec.Shared.SSNFormtHelper.Normalize(tb.Text));
        }
        else if (this.InputFormat_ == VInputFormat.Currency)
        {
          Synotec.Win.UI.Controls.TextBoxHelper.SetValue(tb, Synotec.Shared.CurrencyHelper.Normalize(tb.Text));
        }

        
        // When formatting lengthens the text, the length is clamped to 0. For example, caret 3 in
        // "5551" with a 5-character result gives 7 - 3 - 5 = -1, so nothing is selected and the
        // caret is put at 3.
        tb.Select(start, Math.Max(0, end - start - tb.Text.Length));
        Text = tb.Text;
        // Text already equals tb.Text after the line above, so this call only raises TextChanged.
        this.OnTextChange(tb.Text);
      }

      if (this.AfterTextChange != null)
      {
        this.AfterTextChange(this);
      }
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    public override void Detach()
    {
      // Clears the page's active editor, whichever box holds it.
      this.Page.ActiveEditor = null;
      base.Detach();
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    protected override bool SetNativeProperty([CallerMemberName]
    string
    propertyName = "")
    {
      // Names shared by every control (Enabled, Visible, fonts) go to the base first.
      base.SetNativeProperty(propertyName);
      if (this.IsAttached == false)
      {
        return false;
      }
      System.Windows.Controls.TextBox
      native = this.ToNative();
      if (native == null)
      {
        return false;
      }

      if (propertyName == "Text" || propertyName == "TextFn")
      {
        // Runs from Attach and from the Text setter. Once events are wired, writing a different
        // text raises OnNativeTextChanged, which for an editable box formats the text and stores
        // it again.
        native.Text = this.Text;
      }

      if (propertyName == "Lines" || propertyName == "LinesFn")
      {
        native.Height = this.Lines_ <= 1 ? 45 : this.Lines_ * 20;
        native.TextWrapping = this.Lines_ <= 1 ? System.Windows.TextWrapping.NoWrap : System.Windows.TextWrapping.WrapWithOverflow;
        native.AcceptsReturn = this.Lines_ > 1;
        native.VerticalContentAlignment = this.Lines_ <= 1 ? System.Windows.VerticalAlignment.Center : System.Windows.VerticalAlignment.Top;
        native.VerticalAlignment = this.Lines_ <= 1 ? System.Windows.VerticalAlignment.Center : System.Windows.VerticalAlignment.Top;
      }

      if (propertyName == "MaxLength" || propertyName == "MaxLengthFn")
      {
        // WPF treats a MaxLength of 0, this field's default, as no limit.
        native.MaxLength = this.MaxLength_;
      }

      if (propertyName == "IsReadOnly")
      {
        native.IsReadOnly = this.IsReadOnly_;
      }

      if (propertyName == "IsTabStop")
      {
        native.IsTabStop = this.IsTabStop_;
      }

      // Once attached, this returns true for every name, whether handled or not.
      return true;
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    public VTextBox()
    {
      // Defaults: empty placeholder, no format (None) and a tab stop. DataValue is taken from
      // RoutePath.
      this.Placeholder = "";
      // These setters run before Attach and stop at the IsAttached check. Attach later pushes
      // Text, Lines, MaxLength, IsReadOnly and IsTabStop to the box.
      this.InputFormat = VInputFormat.None;
      this.IsDataValueWhenReadOnly = false;
      this.DataValue = this.RoutePath;
      this.IsTabStop = true;
    }

  }

}
