using Synotec.Mobile.Presenters;
using Synotec.Mobile.Presenters.FormWidgets;
using Synotec.Mobile.UI;
using Synotec.Win.UI;
using Synotec.Win.UI.Controls;
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;

namespace Synotec.Win.Pages.FormWidgets
{
    public partial class FormWidgetHost : UserControl, IDisposable
    {
        private readonly FormWidgetHostVView _virtualHost;
        private readonly System.Collections.Generic.List<FormWidgetBase> _widgets = new System.Collections.Generic.List<FormWidgetBase>();

        /// <summary>
        /// The header is joined to the V header; each V-widget gets its native widget, one row
        /// each, and any other V button of the host (adding a repeat) follows them.
        /// </summary>
        public FormWidgetHost(FormWidgetHostVView virtualHost)
        {
            InitializeComponent();
            _virtualHost = virtualHost;
            if (virtualHost.Header != null)
                FormWidgetBase.JoinByName(virtualHost.Header, this);
            var row = 0;
            foreach (var vWidget in virtualHost.Widgets?.Children ?? new System.Collections.Generic.List<FormVWidget>())
            {
                var widget = CreateWidgetFromVirtual(vWidget);
                widget.ConfigAndAttach(vWidget);
                AddRow(widget, row++);
                _widgets.Add(widget);
            }
            foreach (var vButton in virtualHost.Children.OfType<VButton>())
            {
                var button = new IconButton { Margin = new Thickness(10), HorizontalAlignment = HorizontalAlignment.Left, MinWidth = 160 };
                AddRow(button, row++);
                vButton.Attach(button);
            }
        }
        private void AddRow(FrameworkElement element, int row)
        {
            Widgets.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
            Grid.SetRow(element, row);
            Widgets.Children.Add(element);
        }
        public FormWidgetBase CreateWidgetFromVirtual(FormVWidget vWidget)
        {
            // Uses the text after the last '.' of KeyPath: "x.y.Decimal" gives "Decimal", which
            // creates DecimalWidget. With no '.', the whole KeyPath is used.
            string widgetClassname = vWidget.KeyPath.Split(new char[] { '.' }).Last();
            dynamic widget = null;
            try
            {
                // A null assembly name makes Activator search the calling assembly, and the type
                // needs a public parameterless constructor; the signature widget takes the host's
                // scroller instead.
                if (widgetClassname.Equals("Signature"))
                    widget = new SignatureWidget(WidgetScrollViewer);
                else
                    widget = Activator.CreateInstance(null, "Synotec.Win.Pages.FormWidgets." + widgetClassname + "Widget").Unwrap();
            }
            catch
            {
                //one exception here, sections and steps, redirect to single selectors as far as implementation is concerned
                if (widgetClassname.Equals("Sections") || widgetClassname.Equals("Steps"))
                    widgetClassname = "ChoicesList";

                // Only Sections and Steps are renamed; any other name that failed above is retried
                // unchanged and throws again.
                widget = Activator.CreateInstance(null, "Synotec.Win.Pages.FormWidgets." + widgetClassname + "Widget").Unwrap();
            }
            // The conversion from dynamic to FormWidgetBase happens at runtime and throws if the
            // created type does not derive from it.
            return widget;
        }
        public void Dispose()
        {
            foreach (var widget in _widgets)
                widget.OnDetach();
            _widgets.Clear();
        }
    }
}
