using Synotec.Mobile.Presenters;
using Synotec.Mobile.Presenters.FormWidgets;
using Synotec.Mobile.UI;
using Synotec.Win.Codes.FormWidgets;
using Synotec.Win.UI;
using Synotec.Win.UI.Controls;
using Synotec.Win.UI.Helpers;
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;

namespace Synotec.Win.Pages.FormWidgets
{
    public partial class FormWidgetHost : UserControl, IDisposable
    {
        public FormWidgetHost(FormWidgetHostVView virtualHost)
        {
            InitializeComponent();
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
                // needs a public parameterless constructor.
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

        }
    }
}
