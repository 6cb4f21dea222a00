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

  /// <summary>
  /// Text input bound to a WPF TextBox. It keeps Text in step with the native box, reformats phone,
  /// SSN and currency input as it is typed, and records itself as the page's active editor while
  /// focused.
  /// </summary>
  public class VTextBox : VControl
  {
    private string Text_;
    public string Text
    {
      [MethodImpl(MethodImplOptions.NoInlining)]
      get
      {
        return default(string);
      }
      [MethodImpl(MethodImplOptions.NoInlining)]
      set
      {
      }
    }

    private System.Action<VTextBox> TextChanged_;
    public System.Action<VTextBox> TextChanged
    {
      [MethodImpl(MethodImplOptions.NoInlining)]
      get
      {
        return default(System.Action<VTextBox>);
      }
      [MethodImpl(MethodImplOptions.NoInlining)]
      set
      {
      }
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    public void OnTextChange(string
    newValue)
    {
      // Text is set before the callback so TextChanged handlers read the new value.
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
        return default(System.Action);
      }
      [MethodImpl(MethodImplOptions.NoInlining)]
      set
      {
      }
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    public void OnEditStarted()
    {
      // Capture the previous editor before this box replaces it.
      VInput editing = this.Page.ActiveEditor;
      this.Page.ActiveEditor = this;
      if (editing != null)
      {
        // The previous editor's native control is reached by reflection because its type varies.
        // It must expose a public IsEditing property, which is set to false.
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
        return default(System.Action);
      }
      [MethodImpl(MethodImplOptions.NoInlining)]
      set
      {
      }
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    public void OnEditEnded()
    {
      // Clears the page's active editor regardless of which box it currently points to.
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
        return default(string);
      }
      [MethodImpl(MethodImplOptions.NoInlining)]
      set
      {
      }
    }

    public Func<VTextBox, string> PlaceholderFn
    {
      [MethodImpl(MethodImplOptions.NoInlining)]
      get
      {
        return default(Func<VTextBox, string>);
      }
      [MethodImpl(MethodImplOptions.NoInlining)]
      set
      {
      }
    }

    private VInputFormat InputFormat_;
    private Func<VTextBox, VInputFormat> InputFormatFn_;
    public VInputFormat InputFormat
    {
      [MethodImpl(MethodImplOptions.NoInlining)]
      get
      {
        return default(VInputFormat);
      }
      [MethodImpl(MethodImplOptions.NoInlining)]
      set
      {
      }
    }

    public Func<VTextBox, VInputFormat> InputFormatFn
    {
      [MethodImpl(MethodImplOptions.NoInlining)]
      get
      {
        return default(Func<VTextBox, VInputFormat>);
      }
      [MethodImpl(MethodImplOptions.NoInlining)]
      set
      {
      }
    }

    private int Lines_;
    public int Lines
    {
      [MethodImpl(MethodImplOptions.NoInlining)]
      get
      {
        return default(int);
      }
      [MethodImpl(MethodImplOptions.NoInlining)]
      set
      {
      }
    }

    private int MaxLength_;
    public int MaxLength
    {
      [MethodImpl(MethodImplOptions.NoInlining)]
      get
      {
        return default(int);
      }
      [MethodImpl(MethodImplOptions.NoInlining)]
      set
      {
      }
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    public System.Windows.Controls.TextBox ToNative()
    {
      return default(System.Windows.Controls.TextBox);
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    public override void Attach(System.Windows.FrameworkElement
    element)
    {
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    private void OnNativeMouseUp(object
    sender, System.Windows.Input.MouseButtonEventArgs
    e)
    {
      // A click focuses the box only when it is editable.
      if (this.IsReadOnly == false)
      {
        ToNative().Focus();
      }
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    private void OnNativeGotFocus(object sender, System.Windows.RoutedEventArgs e)
    {
      // Read-only boxes start no edit on focus. SelectAll lets typing replace the existing value.
      // Tappable boxes show an arrow while editing and a hand after focus is lost.
      if (this.IsReadOnly == false)
      {
        var native = this.ToNative();
        this.OnEditStarted();
        native.SelectAll();
        native.Cursor = this.CanTap ? System.Windows.Input.Cursors.Arrow : null;
      }
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    private void OnNativeLostFocus(object sender, System.Windows.RoutedEventArgs e)
    {
      var native = this.ToNative();
      this.OnEditEnded();
      native.Cursor = this.CanTap ? System.Windows.Input.Cursors.Hand : null;
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    private void OnNativeTextChanged(object sender, System.Windows.Controls.TextChangedEventArgs e)
    {
      if (IsReadOnly == false)
      {
        var tb = this.ToNative();
        // The caret is captured before formatting and restored afterwards. The selection length
        // equals the old length minus the new length. For example, caret 3 in "5551" (length 4)
        // gives end 7; if the formatted text is still 4 long, the caret returns to 3 with nothing
        // selected.
        var start = tb.CaretIndex;
        var end = start + tb.Text.Length;
        if (this.InputFormat_== VInputFormat.PhoneNumber)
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

        
        tb.Select(start, end - tb.Text.Length);
        Text = tb.Text;
        this.OnTextChange(tb.Text);
      }

      // AfterTextChange fires on every native change, including on read-only boxes, whereas
      // TextChanged fires only when editable.
      if (this.AfterTextChange != null)
      {
        this.AfterTextChange(this);
      }
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    public override void Detach()
    {
      // Clears the active editor before the base detach.
      this.Page.ActiveEditor = null;
      base.Detach();
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    protected override bool SetNativeProperty([CallerMemberName]
    string
    propertyName = "")
    {
      if (this.Attached == false)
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
        // On a WPF TextBox, MaxLength 0 means no length limit.
        native.MaxLength = this.MaxLength_;
      }

      return true;
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    public VTextBox()
    {
      // Defaults: empty placeholder, Normal format and a tab stop. DataValue is taken from
      // RoutePath.
      this.Placeholder = "";
      this.InputFormat = VInputFormat.Normal;
      this.IsDataValueWhenReadOnly = false;
      this.DataValue = this.RoutePath;
      this.IsTabStop = true;
    }

  }

}
