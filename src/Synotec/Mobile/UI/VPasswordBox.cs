namespace Synotec.Mobile.UI
{
  using System.Runtime.CompilerServices;
  using System.Windows;
  using System.Windows.Ink;
  using System.Windows.Media.Animation;
  using System.Windows.Controls;
  using Synotec.Win;
  using Synotec.Win.UI.Controls;

  /// <summary>
  /// VTextBox variant drawn as a WPF PasswordBox. ToNative is hidden with new, so code holding a
  /// VTextBox reference calls the base method instead.
  /// </summary>
  public class VPasswordBox : VTextBox
  {
    [MethodImpl(MethodImplOptions.NoInlining)]
    public new System.Windows.Controls.PasswordBox ToNative()
    {
      return this._control as System.Windows.Controls.PasswordBox;
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    public override void Attach(System.Windows.FrameworkElement
    element)
    {
      // The base finds no TextBox here and wires nothing of its own.
      base.Attach(element);

      var native = this.ToNative();
      if (native != null)
      {
        native.PasswordChanged += this.OnNativePasswordChanged;
      }
    }

    /// <summary>
    /// The typed password becomes Text, and TextChanged handlers are told.
    /// </summary>
    [MethodImpl(MethodImplOptions.NoInlining)]
    private void OnNativePasswordChanged(object sender, System.Windows.RoutedEventArgs
    e)
    {
      this.OnTextChange(this.ToNative().Password);
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    public override void Detach()
    {
      base.Detach();
    }

    /// <summary>
    /// Does not call the base method, so the base handling of Lines and MaxLength never runs for
    /// this box. Text is written to the native box's Password (unless it holds it already).
    /// </summary>
    [MethodImpl(MethodImplOptions.NoInlining)]
    protected override bool SetNativeProperty([CallerMemberName]
    string
    propertyName = "")
    {
      if (this.IsAttached == false)
      {
        return false;
      }
      System.Windows.Controls.PasswordBox
      native = this.ToNative();
      if (native == null)
      {
        return false;
      }

      if (propertyName == "Text" && native.Password != (this.Text ?? ""))
      {
        native.Password = this.Text ?? "";
      }

      return true;
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    public VPasswordBox()
    {
    }

  }

}
