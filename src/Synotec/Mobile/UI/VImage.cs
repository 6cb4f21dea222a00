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
    /// <summary>
    /// The image shows its own picture (true) or its fallback.
    /// </summary>
    public bool ActiveState { get; set; } = true;

    public string Path
    {
      [MethodImpl(MethodImplOptions.NoInlining)]
      get
      {
        return this.Path_ = this.PathFn_ == null ? this.Path_ : this.PathFn_(this);
      }
      [MethodImpl(MethodImplOptions.NoInlining)]
      set
      {
        if (this.Path_ != value)
        {
          this.Path_ = value;
          this.SetNativeProperty();
        }
      }
    }

    public Func<VImage, string> PathFn
    {
      [MethodImpl(MethodImplOptions.NoInlining)]
      get
      {
        return this.PathFn_;
      }
      [MethodImpl(MethodImplOptions.NoInlining)]
      set
      {
        this.PathFn_ = value;
      }
    }

    private bool IsReadOnly_;
    private Func<VImage, bool> IsReadOnlyFn_;
    public bool IsReadOnly
    {
      [MethodImpl(MethodImplOptions.NoInlining)]
      get
      {
        return this.IsReadOnly_ = this.IsReadOnlyFn_ == null ? this.IsReadOnly_ : this.IsReadOnlyFn_(this);
      }
      [MethodImpl(MethodImplOptions.NoInlining)]
      set
      {
        if (this.IsReadOnly_ != value)
        {
          this.IsReadOnly_ = value;
          this.SetNativeProperty();
        }
      }
    }

    public Func<VImage, bool> IsReadOnlyFn
    {
      [MethodImpl(MethodImplOptions.NoInlining)]
      get
      {
        return this.IsReadOnlyFn_;
      }
      [MethodImpl(MethodImplOptions.NoInlining)]
      set
      {
        this.IsReadOnlyFn_ = value;
      }
    }

    private bool AutoFitToScreen_;
    private Func<VImage, bool> AutoFitToScreenFn_;
    public bool AutoFitToScreen
    {
      [MethodImpl(MethodImplOptions.NoInlining)]
      get
      {
        return this.AutoFitToScreen_ = this.AutoFitToScreenFn_ == null ? this.AutoFitToScreen_ : this.AutoFitToScreenFn_(this);
      }
      [MethodImpl(MethodImplOptions.NoInlining)]
      set
      {
        if (this.AutoFitToScreen_ != value)
        {
          this.AutoFitToScreen_ = value;
          this.SetNativeProperty();
        }
      }
    }

    public Func<VImage, bool> AutoFitToScreenFn
    {
      [MethodImpl(MethodImplOptions.NoInlining)]
      get
      {
        return this.AutoFitToScreenFn_;
      }
      [MethodImpl(MethodImplOptions.NoInlining)]
      set
      {
        this.AutoFitToScreenFn_ = value;
      }
    }

    private string Icon_;
    private Func<VImage, string> IconFn_;
    public string Icon
    {
      [MethodImpl(MethodImplOptions.NoInlining)]
      get
      {
        return this.Icon_ = this.IconFn_ == null ? this.Icon_ : this.IconFn_(this);
      }
      [MethodImpl(MethodImplOptions.NoInlining)]
      set
      {
        if (this.Icon_ != value)
        {
          this.Icon_ = value;
          this.SetNativeProperty();
        }
      }
    }

    public Func<VImage, string> IconFn
    {
      [MethodImpl(MethodImplOptions.NoInlining)]
      get
      {
        return this.IconFn_;
      }
      [MethodImpl(MethodImplOptions.NoInlining)]
      set
      {
        this.IconFn_ = value;
      }
    }

    private string IconTint_;
    private Func<VImage, string> IconTintFn_;
    public string IconTint
    {
      [MethodImpl(MethodImplOptions.NoInlining)]
      get
      {
        return this.IconTint_ = this.IconTintFn_ == null ? this.IconTint_ : this.IconTintFn_(this);
      }
      [MethodImpl(MethodImplOptions.NoInlining)]
      set
      {
        if (this.IconTint_ != value)
        {
          this.IconTint_ = value;
          this.SetNativeProperty();
        }
      }
    }

    public Func<VImage, string> IconTintFn
    {
      [MethodImpl(MethodImplOptions.NoInlining)]
      get
      {
        return this.IconTintFn_;
      }
      [MethodImpl(MethodImplOptions.NoInlining)]
      set
      {
        this.IconTintFn_ = value;
      }
    }

    private string Url_;
    private Func<VImage, string> UrlFn_;
    public string Url
    {
      [MethodImpl(MethodImplOptions.NoInlining)]
      get
      {
        return this.Url_ = this.UrlFn_ == null ? this.Url_ : this.UrlFn_(this);
      }
      [MethodImpl(MethodImplOptions.NoInlining)]
      set
      {
        if (this.Url_ != value)
        {
          this.Url_ = value;
          this.SetNativeProperty();
        }
      }
    }

    public Func<VImage, string> UrlFn
    {
      [MethodImpl(MethodImplOptions.NoInlining)]
      get
      {
        return this.UrlFn_;
      }
      [MethodImpl(MethodImplOptions.NoInlining)]
      set
      {
        this.UrlFn_ = value;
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
        return this.Size_ = this.SizeFn_ == null ? this.Size_ : this.SizeFn_(this);
      }
      [MethodImpl(MethodImplOptions.NoInlining)]
      set
      {
        if (this.Size_ != value)
        {
          this.Size_ = value;
          this.SetNativeProperty();
        }
      }
    }

    public Func<VImage, int> SizeFn
    {
      [MethodImpl(MethodImplOptions.NoInlining)]
      get
      {
        return this.SizeFn_;
      }
      [MethodImpl(MethodImplOptions.NoInlining)]
      set
      {
        this.SizeFn_ = value;
      }
    }

    private string LocalResource_;
    /// <summary>
    /// Name of a picture built into the program (an embedded resource), shown while Path is
    /// empty.
    /// </summary>
    public string LocalResource
    {
      get
      {
        return this.LocalResource_;
      }
      set
      {
        if (this.LocalResource_ != value)
        {
          this.LocalResource_ = value;
          this.SetNativeProperty();
        }
      }
    }

    private VFitMode FitMode_;
    /// <summary>
    /// How the picture fills its box: Fill stretches it, Center keeps its own size and
    /// MaintainAspectRatio scales it to fit whole.
    /// </summary>
    public VFitMode FitMode
    {
      get
      {
        return this.FitMode_;
      }
      set
      {
        if (this.FitMode_ != value)
        {
          this.FitMode_ = value;
          this.SetNativeProperty();
        }
      }
    }

    /// <summary>
    /// Name of the command a tap on the picture stands for (empty: none).
    /// </summary>
    public string TapCommand { get; set; }

    [MethodImpl(MethodImplOptions.NoInlining)]
    public new System.Windows.Controls.Image ToNative()
    {
      return this._element as System.Windows.Controls.Image;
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

      native.MouseUp += this.OnNativeMouseUp;
      // Shows what was set before Attach.
      this.SetNativeProperty(nameof(Path));
      this.SetNativeProperty(nameof(FitMode));
    }

    /// <summary>
    /// A click on the picture is a tap.
    /// </summary>
    [MethodImpl(MethodImplOptions.NoInlining)]
    private void OnNativeMouseUp(object
    sender, System.Windows.Input.MouseButtonEventArgs
    e)
    {
      this.FireTapped();
    }

    /// <summary>
    /// Returns false while not attached or when there is no native Image, so this method does not
    /// apply changes made before Attach. Otherwise it returns true, even for names it does not
    /// handle (Visible goes to the base). Because of CallerMemberName, a setter that calls this
    /// without arguments passes its own property name.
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
      System.Windows.Controls.Image
      native = this.ToNative();
      if (native == null)
      {
        return false;
      }

      // Each setting, whether the value or its Fn form, triggers a full UpdateImage. Source and
      // size are therefore reapplied together.
      if (propertyName == "FitMode")
      {
        native.Stretch = this.FitMode_ == VFitMode.Fill ? Stretch.Fill : this.FitMode_ == VFitMode.Center ? Stretch.None : Stretch.Uniform;
      }

      if (propertyName == "LocalResource" || propertyName == "Path" || propertyName == "PathFn" || propertyName == "IsReadOnly" || propertyName == "IsReadOnlyFn" || propertyName == "AutoFitToScreen" || propertyName == "AutoFitToScreenFn" || propertyName == "Icon" || propertyName == "IconFn" || propertyName == "IconTint" || propertyName == "IconTintFn" || propertyName == "Url" || propertyName == "UrlFn" || propertyName == "Size" || propertyName == "SizeFn")
      {
        this.UpdateImage(native)
        ;
      }

      if (propertyName == "Visible")
      {
        return base.SetNativeProperty(propertyName);
      }

      return true;
    }

    /// <summary>
    /// Reads the path through Path (which keeps PathFn's value in Path_), and Size_ directly.
    /// </summary>
    [MethodImpl(MethodImplOptions.NoInlining)]
    private void UpdateImage(System.Windows.Controls.Image
    image)
    {
      // A null or whitespace-only path shows the built-in LocalResource picture, or clears the
      // source when there is none; it never reaches ResolveImage.
      if (this.Path == null)
      {
        image.Source = this.LocalResourceImage();
      }
      else if (this.Path_.Trim().Length == 0)
      {
        image.Source = this.LocalResourceImage();
      }
      else if (System.IO.Path.GetExtension(this.Path_) == ".gif")
      {
        // Only an exact lowercase ".gif" extension takes the animated route. GetExtension keeps
        // the dot and the comparison is case-sensitive, so "logo.GIF" goes through the static
        // branch.
        Synotec.Win.UI.Converters.TrueStateAnimatedGif.SetAnimatedSource(image, Synotec.Win.UI.Converters.ResolveImage.Resolve(this.Path_))
        ;
      }
      else
      {
        image.Source = Synotec.Win.UI.Converters.ResolveImage.Resolve(this.Path_)
        ;
      }

      // Sizing runs even when the source was cleared. Stretch takes the parent's extent; otherwise
      // Size_ is used on that side. For example, Size 48 with neither side stretched gives a 48 by
      // 48 image. A zero extent (no size, or a parent not laid out yet) leaves that side to the
      // layout (NaN), as VVisualElement does for Width 0.
      image.Width = ((double)(this.HorizontalAlign == VHorizontalAlign.Stretch ? this.ParentWidth : this.Size_))
      ;
      image.Height = ((double)(this.VerticalAlign == VVerticalAlign.Stretch ? this.ParentHeight : this.Size_))
      ;
      if (image.Width == 0) image.Width = double.NaN;
      if (image.Height == 0) image.Height = double.NaN;
    }

    /// <summary>
    /// The LocalResource picture read from the program's embedded resources; null when none is
    /// named or found.
    /// </summary>
    private ImageSource LocalResourceImage()
    {
      if (this.LocalResource_ == null)
      {
        return null;
      }

      var stream = typeof(VImage).Assembly.GetManifestResourceStream(this.LocalResource_);
      if (stream == null)
      {
        return null;
      }

      var bitmap = new System.Windows.Media.Imaging.BitmapImage();
      bitmap.BeginInit();
      bitmap.CacheOption = System.Windows.Media.Imaging.BitmapCacheOption.OnLoad;
      bitmap.StreamSource = stream;
      bitmap.EndInit();
      stream.Dispose();
      return bitmap;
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
