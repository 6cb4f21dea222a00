/*
 * Wraps a native date-select control as a picker. The picker keeps its Selected date, range and
 * display options in fields. Each setter stores a changed value and calls SetNativeProperty, and
 * CallerMemberName passes the property's own name. This class's override acts only on
 * DisplayInline and leaves every other name to the base. Attach finds the child selector named
 * DatePickerView, either at once or on Loaded, seeds its InitialDate from Selected and routes its
 * DateAccepted through OnDateChange. OnDateChange stores the date and raises DateChanged, and
 * Detach clears that handler again.
 */
namespace Synotec.Mobile.UI
{
  using System;
  using System.Runtime.CompilerServices;
  using System.Windows;
  using System.Windows.Ink;
  using System.Windows.Media;
  using System.Windows.Media.Animation;
  using System.Windows.Controls;
  using Synotec.Win;
  using Synotec.Win.UI.Controls;

  public class VDatePicker : VControl
  {
    private bool IsInitialized_;

    private bool DisplayInline_;
    /// <summary>
    /// When this is true, ToNative returns null, so SetNativeProperty looks for the selector inside
    /// base.ToNative() instead.
    /// </summary>
    public bool DisplayInline
    {
      [MethodImpl(MethodImplOptions.NoInlining)]
      get
      {
        return this.DisplayInline_;
      }
      [MethodImpl(MethodImplOptions.NoInlining)]
      set
      {
        if (this.DisplayInline_ != value)
        {
          this.DisplayInline_ = value;
          this.SetNativeProperty();
        }
      }
    }

    private string DisplayFormat_;
    public string DisplayFormat
    {
      [MethodImpl(MethodImplOptions.NoInlining)]
      get
      {
        return this.DisplayFormat_;
      }
      [MethodImpl(MethodImplOptions.NoInlining)]
      set
      {
        if (this.DisplayFormat_ != value)
        {
          this.DisplayFormat_ = value;
          this.SetNativeProperty();
        }
      }
    }

    /// <summary>
    /// The constructor sets this to 1900-01-01. Nothing in this class checks Selected against
    /// Minimum or Maximum.
    /// </summary>
    private System.DateTime Minimum_;
    public System.DateTime Minimum
    {
      [MethodImpl(MethodImplOptions.NoInlining)]
      get
      {
        return this.Minimum_;
      }
      [MethodImpl(MethodImplOptions.NoInlining)]
      set
      {
        if (this.Minimum_ != value)
        {
          this.Minimum_ = value;
          this.SetNativeProperty();
        }
      }
    }

    private System.DateTime Maximum_;
    public System.DateTime Maximum
    {
      [MethodImpl(MethodImplOptions.NoInlining)]
      get
      {
        return this.Maximum_;
      }
      [MethodImpl(MethodImplOptions.NoInlining)]
      set
      {
        if (this.Maximum_ != value)
        {
          this.Maximum_ = value;
          this.SetNativeProperty();
        }
      }
    }

    private string Placeholder_;
    private Func<VDatePicker, string> PlaceholderFn_;
    public string Placeholder
    {
      [MethodImpl(MethodImplOptions.NoInlining)]
      get
      {
        // With PlaceholderFn set, each read overwrites Placeholder_ with the function's result.
        // The read does not call SetNativeProperty.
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

    /// <summary>
    /// Setting the function only stores it. Its value is first taken at the next Placeholder read.
    /// </summary>
    public Func<VDatePicker, string> PlaceholderFn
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

    private System.DateTime Selected_;
    public System.DateTime Selected
    {
      [MethodImpl(MethodImplOptions.NoInlining)]
      get
      {
        return this.Selected_;
      }
      [MethodImpl(MethodImplOptions.NoInlining)]
      set
      {
        if (this.Selected_ != value)
        {
          this.Selected_ = value;
          this.SetNativeProperty();
        }
      }
    }

    private System.Action<VDatePicker> DateChanged_;
    public System.Action<VDatePicker> DateChanged
    {
      [MethodImpl(MethodImplOptions.NoInlining)]
      get
      {
        return this.DateChanged_;
      }
      [MethodImpl(MethodImplOptions.NoInlining)]
      set
      {
        this.DateChanged_ = value;
      }
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    public void OnDateChange(System.Nullable<System.DateTime>
    newValue)
    {
      // A null date is stored as 1900-01-01, the default Minimum, so Selected never holds null.
      // DateChanged below is raised even when the date did not change.
      this.Selected = newValue ?? new System.DateTime(1900, 1, 1);
      if (this.DateChanged != null)
      {
        this.DateChanged(this);
      }
    }

    private bool IsTabStop_;
    public bool IsTabStop
    {
      get
      {
        return this.IsTabStop_;
      }
      set
      {
        this.IsTabStop_ = value;
        // Unlike the other setters, this one has no equality check and does not go through
        // SetNativeProperty. It writes straight to _control, and while _control is null only the
        // field is kept.
        if (this._control != null)
        {
          this._control.IsTabStop = value;
        }
      }
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    public new System.Windows.Controls.Control ToNative()
    {
      // With DisplayInline true this returns null. Attach and Detach always use base.ToNative(),
      // and SetNativeProperty falls back to it.
      if (this.DisplayInline == false)
        return (System.Windows.Controls.Control)base.ToNative();

      
      return default(System.Windows.Controls.Control);
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    public override void Attach(System.Windows.FrameworkElement
    element)
    {
      base.Attach(element);

      var native = (System.Windows.Controls.Control)base.ToNative();
      if (native != null)
      {
        Synotec.Win.UI.Views.LifecycleHelpers.KeepAliveWhileVisible(native);
        // The named selector is located only after load, so wiring waits for Loaded when the
        // control is not yet loaded. Otherwise it runs at once. Both branches do the same work,
        // and set the one accept handler, so a reload or a second Attach doesn't add another.
        if (native.IsLoaded == false)
        {
          native.Loaded += (s, e) =>
          {
            var datepicker = Synotec.Win.ViewHelpers.GetFirstLevelControl<Synotec.Win.UI.Controls.DateSelectControl>(native, "DatePickerView");
            if (datepicker != null)
            {
              datepicker.DateAccepted = (s1, e1) =>
              {
                this.OnDateChange(e1.NewDate);
              };
              // Dates after 2099-01-01, the default Maximum, give the selector no initial date;
              // for example 2100-03-01 gives null. An unset Selected keeps DateTime's default,
              // 0001-01-01, and is passed through.
              if(this.Selected == null || this.Selected > new DateTime(2099,1,1))
                datepicker.InitialDate = null;
              else
                datepicker.InitialDate = this.Selected;
            }
          };
        }
        else
        {
          var datepicker = Synotec.Win.ViewHelpers.GetFirstLevelControl<Synotec.Win.UI.Controls.DateSelectControl>(native, "DatePickerView");
          if (datepicker != null)
          {
            datepicker.DateAccepted = (s1, e1) =>
            {
              this.OnDateChange(e1.NewDate);
            };
            // Same rule as in the Loaded branch above.
            if (this.Selected == null || this.Selected > new DateTime(2099, 1, 1))
              datepicker.InitialDate = null;
            else
              datepicker.InitialDate = this.Selected;
          }
        }
      }
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    private void OnDateSelectedChanged(object sender, Synotec.Win.UI.Controls.DateSelectedChangedRoutedEventArgs
    e)
    {
      if (this.DateChanged != null)
      {
        this.DateChanged(this);
      }
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    public override void Detach()
    {
      var native = (System.Windows.Controls.Control)base.ToNative();
      if (native == null)
        return;

      // The selector is looked up by the same name Attach uses. If it is not found, nothing is
      // cleared.
      var datepicker = Synotec.Win.ViewHelpers.GetFirstLevelControl<Synotec.Win.UI.Controls.DateSelectControl>(native, "DatePickerView");
      if (datepicker != null)
      {
        // Assigning null drops the DateAccepted handler set in Attach. Base Detach is not called.
        datepicker.DateAccepted = null;
      }
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    protected override bool SetNativeProperty([CallerMemberName]
    string
    propertyName = "")
    {
      // Names shared by every control (Enabled, Visible, fonts) go to the base first.
      base.SetNativeProperty(propertyName);
      // Setters that run before Attach, including the constructor's, return false here after only
      // the base call.
      if (this.IsAttached == false)
      {
        return false;
      }
      
      // This is null while DisplayInline is true, or when the native control is not a
      // DateSelectControl. In either case the selector named DatePickerView is searched for inside
      // base.ToNative().
      var native = this.ToNative() as Synotec.Win.UI.Controls.DateSelectControl;
      if (native == null)
      {
        native = Synotec.Win.ViewHelpers.GetFirstLevelControl<Synotec.Win.UI.Controls.DateSelectControl>((System.Windows.Controls.Control)base.ToNative(), "DatePickerView");
      }
      if (native == null)
      {
        return false;
      }

      if (propertyName == "DisplayInline" || propertyName == "DisplayInlineFn")
      {
        // A DateSelectControl named DatePickerView is searched for inside the selector found
        // above, and only its Content is replaced. The same content is built whether DisplayInline
        // became true or false.
        var ft = native.FindChild<Synotec.Win.UI.Controls.DateSelectControl>("DatePickerView");
        if (ft != null)
        {
          // The outer border's -380 top and bottom margins are cancelled by the inner panel's
          // +380. The panel stays in place while the border reaches 380 units beyond it on each
          // side.
          ft.Content = new System.Windows.Controls.Border
          {
            HorizontalAlignment = System.Windows.HorizontalAlignment.Stretch,
            VerticalAlignment = System.Windows.VerticalAlignment.Center,
            Margin = new Thickness(0, -380, 0, -380),
            Child = new System.Windows.Controls.StackPanel
                    {
                      HorizontalAlignment = System.Windows.HorizontalAlignment.Center,
                      Margin = new Thickness(0, 380, 0, 380),
                      Children =
                      {
                        new System.Windows.Controls.Border
                        {
                          // The only element shown in the new content is this empty border with a
                          // 5-unit top margin.
                          Margin = new Thickness(0, 5, 0, 0)
                        }
                      }
                    }
          };
        }
      }

      // Returns true also for names this override does not handle, such as Selected or Minimum.
      return true;
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    public VDatePicker()
    {
      // Selected is not set here and keeps DateTime's default until a setter or OnDateChange
      // changes it.
      this.Minimum = new System.DateTime(1900, 1, 1);
      this.Maximum = new System.DateTime(2099, 1, 1);
      this.Placeholder = "";
      this.IsDataValueWhenReadOnly = false;
      this.DataValue = this.RoutePath;
      this.IsTabStop = true;
    }

  }

}
