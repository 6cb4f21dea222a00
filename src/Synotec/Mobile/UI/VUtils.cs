using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Resources;
using System.Runtime.CompilerServices;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Imaging;

namespace Synotec.Mobile.UI
{
    public static class VUtils
    {
        /// <summary>
        /// Never returns false. It either returns true or throws NotOnUiThreadException.
        /// </summary>
        public static bool EnsureOnUiThread()
        {
            if (Application.Current.Dispatcher.CheckAccess()) return true;
            throw new NotOnUiThreadException();
        }
        /// <summary>
        /// Binds each WPF-mapped field of a view model to its native property. Locking on the
        /// runtime Type serializes attaches of elements of the same type.
        /// </summary>
        public static void AttachRecurse(this VElement ele, FrameworkElement host)
        {
            lock (ele.GetType())
            {
                var type = ele.GetType();
                var myfields = new List<FieldInfo>();
                while (type != null)
                {
                    // Inserting at the front while walking up the hierarchy puts base-class fields
                    // first, so they are applied before derived ones.
                    myfields.InsertRange(0, type.GetFields(BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public).Where(w => !String.IsNullOrEmpty(w.GetWpfFieldName())));
                    type = type.BaseType;
                }

                var vElementProp = typeof(VElement).GetProperty("Element", BindingFlags.NonPublic | BindingFlags.Instance);
                // Runs before any field is applied, because the steps below read properties from
                // ele.ToObject().
                ele.EnsureAttachedToHost(host);
                foreach (var field in myfields)
                {
                    var pinfos = field.GetWpfFieldInfo(ele.GetType());
                    foreach (var pinfo in pinfos)
                    {
                        var v = field.GetValue(ele);
                        if (v is VElement)
                        {
                            var ntvEle = pinfo.Property.GetValue(ele.ToObject() as FrameworkElement);
                            // When the native property is still empty, a native element is created
                            // with the first factory TypeCache holds for the view model's type.
                            if (ntvEle == null)
                            {
                                ntvEle = TypeCache.Get((v as VElement).GetType().GetElementToNativeProperty(pinfo.Property))[0].Item2.Invoke(null);
                            }

                            var ntvPropInfo = ntvEle.GetType().GetProperty("Element", BindingFlags.NonPublic | BindingFlags.Instance);
                            // Links the native element back to its view model through its
                            // non-public Element property.
                            ntvPropInfo.SetValueExt(ntvEle as FrameworkElement, v);
                            var oldValue = pinfo.Property.GetValue(ele.ToObject() as FrameworkElement);
                            if (oldValue != null)
                            {
                                ntvPropInfo = oldValue.GetType().GetProperty("Element", BindingFlags.NonPublic | BindingFlags.Instance);
                                ntvPropInfo.SetValueExt(oldValue as FrameworkElement, null);
                            }

                            pinfo.Property.SetValueExt(ele.ToObject() as FrameworkElement, ntvEle);
                        }
                        else if ((v is string) && (pinfo.Property.Name.Equals("Text", StringComparison.OrdinalIgnoreCase)))
                        {
                            // The string is replaced by its localized text only when the field is
                            // marked as a key and AppStrings contains it. Otherwise it is set
                            // literally.
                            if ((pinfo.Key) && (v != null) && (AppStrings.I.ContainsKey((String)v)))
                            {
                                v = AppStrings.I[(String)v];
                            }
                            pinfo.Property.SetValueExt(ele.ToObject(), v);
                        }
                        else if (v is VImage)
                        {
                            // The cache is keyed by ResourceName alone, so equal names from
                            // different assemblies share one bitmap.
                            lock (ResourceCache.cimages)
                            {
                                var bmpImg = (VImage)v;
                                if (!ResourceCache.cimages.ContainsKey(bmpImg.ResourceName))
                                {
                                    // Resources are read from "<assembly
                                    // name>.Properties.Resources", using the executing assembly
                                    // when VImage.Assembly is null.
                                    var resMgr = new ResourceManager((bmpImg.Assembly ?? Assembly.GetExecutingAssembly()).GetName().Name + ".Properties.Resources", bmpImg.Assembly ?? Assembly.GetExecutingAssembly());
                                    UnmanagedMemoryStream stream = (UnmanagedMemoryStream)resMgr.GetStream(bmpImg.ResourceName);
                                    // The bytes are copied into a MemoryStream the BitmapImage
                                    // keeps, so it does not hold the resource stream.
                                    Byte[] buffer = new Byte[stream.Length];
                                    stream.Read(buffer, 0, (int)stream.Length);
                                    var bitmapimage = new BitmapImage();
                                    bitmapimage.BeginInit();
                                    bitmapimage.StreamSource = new MemoryStream(buffer);
                                    bitmapimage.EndInit();
                                    ResourceCache.cimages.Add(bmpImg.ResourceName, bitmapimage);
                                }

                                pinfo.Property.SetValueExt(ele.ToObject(), ResourceCache.cimages[bmpImg.ResourceName]);
                            }
                        }

                    }
                    // Each child's native element gets its Element back-reference, then parent
                    // children are told they were added.
                    var childred = (field.GetValue(ele) as IVParentElement)?.GetChildren();
                    if (childred != null)
                    {
                        foreach (var c in childred)
                        {
                            var ntvEle = c.ToObject();
                            var ntvPropInfo = ntvEle.GetType().GetProperty("Element", BindingFlags.NonPublic | BindingFlags.Instance);
                            ntvPropInfo.SetValueExt(ntvEle as FrameworkElement, c);
                            (c as IVParentElement)?.OnAdded();

                        }
                    }
                }
            }
        }
        /// <summary>
        /// Vertical gradient from top (0,0) to bottom (0,1). Offsets are used as given. An empty
        /// list yields a brush with no stops.
        /// </summary>
        public static LinearGradientBrush ToBrush(this List<VGradientPoint> vpoints)
        {
            var stops = vpoints.Select(v => new GradientStop { Color = v.Color.ToColor(), Offset = v.Offset, }).ToArray();


            return new LinearGradientBrush
            {
                GradientStops = new GradientStopCollection(stops),
                StartPoint = new Point(0, 0),
                EndPoint = new Point(0, 1)
            };
        }

        public static BitmapImage ToBitmap(this VImage vimg)
        {

            BitmapImage photo = new BitmapImage();
            photo.BeginInit();
            photo.UriSource = vimg.FullPath();
            photo.EndInit();
            return photo;
        }
        /// <summary>
        /// Bold maps to Normal because boldness comes from ToFontWeight. ApplyFontStyle sets both.
        /// </summary>
        public static FontStyle ToFontStyle(this VFontStyle vstyle)
        {
            switch (vstyle)
            {
                case VFontStyle.Normal: return FontStyles.Normal;
                case VFontStyle.Bold: return FontStyles.Normal;
                case VFontStyle.Italic: return FontStyles.Italic;
                default: return FontStyles.Normal;
            }
        }
        /// <summary>
        /// A null style falls to the default and gives Normal.
        /// </summary>
        public static FontStyle ToFontStyle(this VFontStyle? vstyle)
        {
            switch (vstyle)
            {
                case VFontStyle.Normal: return FontStyles.Normal;
                case VFontStyle.Bold: return FontStyles.Normal;
                case VFontStyle.Italic: return FontStyles.Italic;
                default: return FontStyles.Normal;
            }
        }
        public static FontWeight ToFontWeight(this VFontStyle vstyle)
        {
            switch (vstyle)
            {
                case VFontStyle.Normal: return FontWeights.Normal;
                case VFontStyle.Bold: return FontWeights.Bold;
                case VFontStyle.Italic: return FontWeights.Normal;
                default: return FontWeights.Normal;
            }
        }
        /// <summary>
        /// A null style gives Normal weight.
        /// </summary>
        public static FontWeight ToFontWeight(this VFontStyle? vstyle)
        {
            switch (vstyle)
            {
                case VFontStyle.Normal: return FontWeights.Normal;
                case VFontStyle.Bold: return FontWeights.Bold;
                case VFontStyle.Italic: return FontWeights.Normal;
                default: return FontWeights.Normal;
            }
        }

        public static void ApplyFontStyle(this Control ctl, VFontStyle vstyle)
        {
            ctl.FontStyle = vstyle.ToFontStyle();
            ctl.FontWeight = vstyle.ToFontWeight();
        }
        public static void ApplyFontStyle(this TextBlock tb, VFontStyle vstyle)
        {
            tb.FontStyle = vstyle.ToFontStyle();
            tb.FontWeight = vstyle.ToFontWeight();
        }

    }
    public class NotOnUiThreadException : Exception
    {
    }
}
