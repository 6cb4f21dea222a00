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

  /// <summary>
  /// Form element drawn as a WPF Border, used as a line or spacer. Its height and four margins are
  /// copied onto the Border.
  /// </summary>
  public class VDivider : VVisualElement
  {
    private int Height_;
    private Func<VDivider, int> HeightFn_;
    public int Height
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

    public Func<VDivider, int> HeightFn
    {
      [MethodImpl(MethodImplOptions.NoInlining)]
      get
      {
        return default(Func<VDivider, int>);
      }
      [MethodImpl(MethodImplOptions.NoInlining)]
      set
      {
      }
    }

    private int MarginTop_;
    private Func<VDivider, int> MarginTopFn_;
    public int MarginTop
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

    public Func<VDivider, int> MarginTopFn
    {
      [MethodImpl(MethodImplOptions.NoInlining)]
      get
      {
        return default(Func<VDivider, int>);
      }
      [MethodImpl(MethodImplOptions.NoInlining)]
      set
      {
      }
    }

    private int MarginLeft_;
    private Func<VDivider, int> MarginLeftFn_;
    public int MarginLeft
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

    public Func<VDivider, int> MarginLeftFn
    {
      [MethodImpl(MethodImplOptions.NoInlining)]
      get
      {
        return default(Func<VDivider, int>);
      }
      [MethodImpl(MethodImplOptions.NoInlining)]
      set
      {
      }
    }

    private int MarginRight_;
    private Func<VDivider, int> MarginRightFn_;
    public int MarginRight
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

    public Func<VDivider, int> MarginRightFn
    {
      [MethodImpl(MethodImplOptions.NoInlining)]
      get
      {
        return default(Func<VDivider, int>);
      }
      [MethodImpl(MethodImplOptions.NoInlining)]
      set
      {
      }
    }

    private int MarginBottom_;
    private Func<VDivider, int> MarginBottomFn_;
    public int MarginBottom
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

    public Func<VDivider, int> MarginBottomFn
    {
      [MethodImpl(MethodImplOptions.NoInlining)]
      get
      {
        return default(Func<VDivider, int>);
      }
      [MethodImpl(MethodImplOptions.NoInlining)]
      set
      {
      }
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    public System.Windows.Controls.Border ToNative()
    {
      return default(System.Windows.Controls.Border);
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
    }

    /// <summary>
    /// Returns false before Attach or when there is no native Border, so values set earlier are not
    /// applied by this method. Otherwise it returns true.
    /// </summary>
    [MethodImpl(MethodImplOptions.NoInlining)]
    protected override bool SetNativeProperty([CallerMemberName]
    string
    propertyName = "")
    {
      if (this.Attached == false)
      {
        return false;
      }
      System.Windows.Controls.Border
      native = this.ToNative();
      if (native == null)
      {
        return false;
      }

      // Height_ is an int and is applied as device-independent units on the Border.
      if (propertyName == "Height" || propertyName == "HeightFn")
      {
        native.Height = this.Height_;
      }

      // A change to any one side rebuilds the whole Thickness from all four stored fields, so the
      // other three sides keep their stored values. Negative values pass through unchanged. For
      // example, MarginTop -380 with the others at 0 gives a top of -380 and zero elsewhere.
      if (propertyName == "MarginTop" || propertyName == "MarginTopFn" || propertyName == "MarginLeft" || propertyName == "MarginLeftFn" || propertyName == "MarginRight" || propertyName == "MarginRightFn" || propertyName == "MarginBottom" || propertyName == "MarginBottomFn")
      {
        native.Margin = new Thickness
        {Top = this.MarginTop_, Left = this.MarginLeft_, Right = this.MarginRight_, Bottom = this.MarginBottom_}
        ;
      }

      return true;
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    public override void Detach()
    {
      base.Detach();
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    public VDivider()
    {
    }

  }

}
