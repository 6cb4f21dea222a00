/*
 * Wraps a native Border used as a divider, whose height and four margins come from fields that
 * functions can compute. Each value has a plain setter and an Fn setter. The Fn setter runs its
 * function once, stores the result and calls SetNativeProperty, and the getter reruns the function
 * on every read. When attached, SetNativeProperty copies the stored fields onto the Border. Attach
 * wires the Border's MouseUp to FireTapped and pushes the height and margins, and Detach unwires
 * the handler before the base Detach.
 */
namespace Synotec.Mobile.UI
{
  using System;
  using System.Runtime.CompilerServices;
  using System.Windows;
  using System.Windows.Ink;
  using System.Windows.Input;
  using System.Windows.Media.Animation;
  using System.Windows.Controls;
  using Synotec.Win;
  using Synotec.Win.UI.Controls;

  public class VDivider : VVisualElement
  {
    private int Height_;
    private Func<VDivider, int> HeightFn_;
    /// <summary>
    /// Hides the base Height. With HeightFn set, each read recomputes Height_ and stores it without
    /// touching the Border. The Border sees Height_ only at the next SetNativeProperty call for
    /// Height or HeightFn.
    /// </summary>
    public new int Height
    {
      [MethodImpl(MethodImplOptions.NoInlining)]
      get
      {
        return this.HeightFn_ == null ? this.Height_ : (this.Height_ = this.HeightFn_(this));
      }
      [MethodImpl(MethodImplOptions.NoInlining)]
      set
      {
        this.SetProperty(ref this.Height_, value);
      }
    }

    public Func<VDivider, int> HeightFn
    {
      [MethodImpl(MethodImplOptions.NoInlining)]
      get
      {
        return this.HeightFn_;
      }
      [MethodImpl(MethodImplOptions.NoInlining)]
      set
      {
        // The function runs once here with this divider, so it may read other properties. Its
        // result goes into Height_ directly, bypassing SetProperty, and SetNativeProperty then
        // receives the name HeightFn. Setting null keeps the last Height_.
        this.HeightFn_ = value;
        if (value != null)
        {
          this.Height_ = value(this);
        }
        this.SetNativeProperty();
      }
    }

    private int MarginTop_;
    private Func<VDivider, int> MarginTopFn_;
    public int MarginTop
    {
      [MethodImpl(MethodImplOptions.NoInlining)]
      get
      {
        return this.MarginTopFn_ == null ? this.MarginTop_ : (this.MarginTop_ = this.MarginTopFn_(this));
      }
      [MethodImpl(MethodImplOptions.NoInlining)]
      set
      {
        this.SetProperty(ref this.MarginTop_, value);
      }
    }

    public Func<VDivider, int> MarginTopFn
    {
      [MethodImpl(MethodImplOptions.NoInlining)]
      get
      {
        return this.MarginTopFn_;
      }
      [MethodImpl(MethodImplOptions.NoInlining)]
      set
      {
        // Same pattern as HeightFn. SetNativeProperty rebuilds all four margins for any margin
        // name, so one Fn change also reapplies the other three sides.
        this.MarginTopFn_ = value;
        if (value != null)
        {
          this.MarginTop_ = value(this);
        }
        this.SetNativeProperty();
      }
    }

    private int MarginLeft_;
    private Func<VDivider, int> MarginLeftFn_;
    public int MarginLeft
    {
      [MethodImpl(MethodImplOptions.NoInlining)]
      get
      {
        return this.MarginLeftFn_ == null ? this.MarginLeft_ : (this.MarginLeft_ = this.MarginLeftFn_(this));
      }
      [MethodImpl(MethodImplOptions.NoInlining)]
      set
      {
        this.SetProperty(ref this.MarginLeft_, value);
      }
    }

    public Func<VDivider, int> MarginLeftFn
    {
      [MethodImpl(MethodImplOptions.NoInlining)]
      get
      {
        return this.MarginLeftFn_;
      }
      [MethodImpl(MethodImplOptions.NoInlining)]
      set
      {
        this.MarginLeftFn_ = value;
        if (value != null)
        {
          this.MarginLeft_ = value(this);
        }
        this.SetNativeProperty();
      }
    }

    private int MarginRight_;
    private Func<VDivider, int> MarginRightFn_;
    public int MarginRight
    {
      [MethodImpl(MethodImplOptions.NoInlining)]
      get
      {
        return this.MarginRightFn_ == null ? this.MarginRight_ : (this.MarginRight_ = this.MarginRightFn_(this));
      }
      [MethodImpl(MethodImplOptions.NoInlining)]
      set
      {
        this.SetProperty(ref this.MarginRight_, value);
      }
    }

    public Func<VDivider, int> MarginRightFn
    {
      [MethodImpl(MethodImplOptions.NoInlining)]
      get
      {
        return this.MarginRightFn_;
      }
      [MethodImpl(MethodImplOptions.NoInlining)]
      set
      {
        this.MarginRightFn_ = value;
        if (value != null)
        {
          this.MarginRight_ = value(this);
        }
        this.SetNativeProperty();
      }
    }

    private int MarginBottom_;
    private Func<VDivider, int> MarginBottomFn_;
    public int MarginBottom
    {
      [MethodImpl(MethodImplOptions.NoInlining)]
      get
      {
        return this.MarginBottomFn_ == null ? this.MarginBottom_ : (this.MarginBottom_ = this.MarginBottomFn_(this));
      }
      [MethodImpl(MethodImplOptions.NoInlining)]
      set
      {
        this.SetProperty(ref this.MarginBottom_, value);
      }
    }

    public Func<VDivider, int> MarginBottomFn
    {
      [MethodImpl(MethodImplOptions.NoInlining)]
      get
      {
        return this.MarginBottomFn_;
      }
      [MethodImpl(MethodImplOptions.NoInlining)]
      set
      {
        this.MarginBottomFn_ = value;
        if (value != null)
        {
          this.MarginBottom_ = value(this);
        }
        this.SetNativeProperty();
      }
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    public new System.Windows.Controls.Border ToNative()
    {
      // Null when the element is not a Border. Attach then returns early and SetNativeProperty
      // does nothing.
      return this._element as System.Windows.Controls.Border;
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    public override void Attach(System.Windows.FrameworkElement
    element)
    {
      base.Attach(element);
      if (this.ToNative() == null)
      {
        return;
      }

      // Each Attach adds one subscription, and Detach removes one.
      this.ToNative().MouseUp += this.OnNativeMouseUp;
      this.SetNativeProperty(nameof(this.Height));
      // One margin name is enough, because the margin branch writes all four sides from the
      // fields.
      this.SetNativeProperty(nameof(this.MarginTop));
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    private void OnNativeMouseUp(object
    sender, System.Windows.Input.MouseButtonEventArgs
    e)
    {
      this.FireTapped();
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    protected override bool SetNativeProperty([CallerMemberName]
    string
    propertyName = "")
    {
      if (this.IsAttached == false)
      {
        return false;
      }
      System.Windows.Controls.Border
      native = this.ToNative();
      if (native == null)
      {
        return false;
      }

      // Writes the field, not the property, so no Fn is rerun here. An Fn setter has already
      // stored its result, and a Height_ of 0 gives the Border zero height.
      if (propertyName == "Height" || propertyName == "HeightFn")
      {
        native.Height = this.Height_;
      }

      if (propertyName == "MarginTop" || propertyName == "MarginTopFn" || propertyName == "MarginLeft" || propertyName == "MarginLeftFn" || propertyName == "MarginRight" || propertyName == "MarginRightFn" || propertyName == "MarginBottom" || propertyName == "MarginBottomFn")
      {
        // Example: MarginTop 4 and MarginLeft 16, with the others 0, give a Thickness of left 16,
        // top 4, right 0, bottom 0.
        native.Margin = new Thickness
        {Top = this.MarginTop_, Left = this.MarginLeft_, Right = this.MarginRight_, Bottom = this.MarginBottom_}
        ;
      }

      return true;
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    public override void Detach()
    {
      if (this.ToNative() != null)
      {
        this.ToNative().MouseUp -= this.OnNativeMouseUp;
      }
      base.Detach();
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    public VDivider()
    {
    }

  }

}
