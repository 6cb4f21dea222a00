namespace Synotec.Mobile.UI
{
  using System;
  using System.Runtime.CompilerServices;
  using System.Windows;
  using System.Windows.Ink;
  using System.Windows.Input;
  using System.Windows.Media;
  using System.Windows.Media.Animation;
  using System.Windows.Shapes;
  using System.Windows.Controls;
  using Synotec.Win;
  using Synotec.Win.UI.Controls;

  /// <summary>
  /// Form element that shows a picture on a WPF Image. Every setting change redraws the whole image
  /// through UpdateImage.
  /// </summary>
  public class VImage : VVisualElement
  {
    private string Path_;
    private Func<VImage, string> PathFn_;
    public string Path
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

    public Func<VImage, string> PathFn
    {
      [MethodImpl(MethodImplOptions.NoInlining)]
      get
      {
        return default(Func<VImage, string>);
      }
      [MethodImpl(MethodImplOptions.NoInlining)]
      set
      {
      }
    }

    private bool IsReadOnly_;
    private Func<VImage, bool> IsReadOnlyFn_;
    public bool IsReadOnly
    {
      [MethodImpl(MethodImplOptions.NoInlining)]
      get
      {
        return default(bool);
      }
      [MethodImpl(MethodImplOptions.NoInlining)]
      set
      {
      }
    }

    public Func<VImage, bool> IsReadOnlyFn
    {
      [MethodImpl(MethodImplOptions.NoInlining)]
      get
      {
        return default(Func<VImage, bool>);
      }
      [MethodImpl(MethodImplOptions.NoInlining)]
      set
      {
      }
    }

    private bool AutoFitToScreen_;
    private Func<VImage, bool> AutoFitToScreenFn_;
    public bool AutoFitToScreen
    {
      [MethodImpl(MethodImplOptions.NoInlining)]
      get
      {
        return default(bool);
      }
      [MethodImpl(MethodImplOptions.NoInlining)]
      set
      {
      }
    }

    public Func<VImage, bool> AutoFitToScreenFn
    {
      [MethodImpl(MethodImplOptions.NoInlining)]
      get
      {
        return default(Func<VImage, bool>);
      }
      [MethodImpl(MethodImplOptions.NoInlining)]
      set
      {
      }
    }

    private string Icon_;
    private Func<VImage, string> IconFn_;
    public string Icon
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

    public Func<VImage, string> IconFn
    {
      [MethodImpl(MethodImplOptions.NoInlining)]
      get
      {
        return default(Func<VImage, string>);
      }
      [MethodImpl(MethodImplOptions.NoInlining)]
      set
      {
      }
    }

    private string IconTint_;
    private Func<VImage, string> IconTintFn_;
    public string IconTint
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

    public Func<VImage, string> IconTintFn
    {
      [MethodImpl(MethodImplOptions.NoInlining)]
      get
      {
        return default(Func<VImage, string>);
      }
      [MethodImpl(MethodImplOptions.NoInlining)]
      set
      {
      }
    }

    private string Url_;
    private Func<VImage, string> UrlFn_;
    public string Url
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

    public Func<VImage, string> UrlFn
    {
      [MethodImpl(MethodImplOptions.NoInlining)]
      get
      {
        return default(Func<VImage, string>);
      }
      [MethodImpl(MethodImplOptions.NoInlining)]
      set
      {
      }
    }

    private int Size_;
    private Func<VImage, int> SizeFn_;
    [IgnoreState]
    public int Size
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

    public Func<VImage, int> SizeFn
    {
      [MethodImpl(MethodImplOptions.NoInlining)]
      get
      {
        return default(Func<VImage, int>);
      }
      [MethodImpl(MethodImplOptions.NoInlining)]
      set
      {
      }
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    public System.Windows.Controls.Image ToNative()
    {
      return default(System.Windows.Controls.Image);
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
    /// Returns false while not attached or when there is no native Image, so this method does not
    /// apply changes made before Attach. Otherwise it returns true, even for names it does not
    /// handle. Because of CallerMemberName, a setter that calls this without arguments passes its
    /// own property name.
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
      System.Windows.Controls.Image
      native = this.ToNative();
      if (native == null)
      {
        return false;
      }

      // Each setting, whether the value or its Fn form, triggers a full UpdateImage. Source and
      // size are therefore reapplied together.
      if (propertyName == "Path" || propertyName == "PathFn" || propertyName == "IsReadOnly" || propertyName == "IsReadOnlyFn" || propertyName == "AutoFitToScreen" || propertyName == "AutoFitToScreenFn" || propertyName == "Icon" || propertyName == "IconFn" || propertyName == "IconTint" || propertyName == "IconTintFn" || propertyName == "Url" || propertyName == "UrlFn" || propertyName == "Size" || propertyName == "SizeFn")
      {
        this.UpdateImage(native)
        ;
      }

      return true;
    }

    /// <summary>
    /// Reads the backing fields Path_ and Size_ directly rather than the public properties.
    /// </summary>
    [MethodImpl(MethodImplOptions.NoInlining)]
    private void UpdateImage(System.Windows.Controls.Image
    image)
    {
      // A null or whitespace-only path clears the source and never reaches ResolveImage.
      if (this.Path_ == null)
      {
        image.Source = null;
      }
      else if (this.Path_.Trim().Length == 0)
      {
        image.Source = null;
      }
      else if (System.IO.Path.GetExtension(this.Path_) == ".gif")
      {
        // Only an exact lowercase ".gif" extension takes the animated route. GetExtension keeps
        // the dot and the comparison is case-sensitive, so "logo.GIF" goes through the static
        // branch.
        Synotec.Win.UI.Plugins.TrueStateAnimatedGif.SetAnimatedSource(image, Synotec.Win.UI.Mobile.Converters.ResolveImage(this.Path_))
        ;
      }
      else
      {
        image.Source = Synotec.Win.UI.Mobile.Converters.ResolveImage(this.Path_)
        ;
      }

      // Sizing runs even when the source was cleared. Stretch takes the parent's extent; otherwise
      // Size_ is used on that side. For example, Size 48 with neither side stretched gives a 48 by
      // 48 image.
      image.Width = ((double)(this.HorizontalAlignment == VHorizontalAlignment.Stretch ? this.ParentWidth : this.Size_))
      ;
      image.Height = ((double)(this.VerticalAlignment == VVerticalAlignment.Stretch ? this.ParentHeight : this.Size_))
      ;
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    public override void Detach()
    {
      base.Detach();
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    public VImage()
    {
    }

  }

}
