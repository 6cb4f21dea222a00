using System;
using System.IO;

namespace Synotec.Mobile.Presenters.FormWidgets
{
    /// <summary>
    /// A widget's picture shown full size (NavigationBase.NavigateTo): the picture's bytes
    /// (Data) and the kind of view that shows it (ViewType).
    /// </summary>
    public class ResourceNavigateArg
    {
        public Stream Data { get; set; }
        public Type ViewType { get; set; }
    }

    /// <summary>Shows a still picture full size.</summary>
    public class ImageResourcePR
    {
        public class NavigateArg : ResourceNavigateArg { }
    }

    /// <summary>Shows an animated (GIF) picture full size.</summary>
    public class GifResourcePR
    {
        public class NavigateArg : ResourceNavigateArg { }
    }

    /// <summary>The view of a still picture.</summary>
    public class ImageResourceVM { }

    /// <summary>The view of an animated picture.</summary>
    public class GifResourceVM { }
}
