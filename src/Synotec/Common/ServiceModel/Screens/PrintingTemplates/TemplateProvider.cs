using System.IO;
using Synotec.Mobile.Models;

namespace Synotec.Common.ServiceModel.Screens.PrintingTemplates
{
    public static class TemplateProvider
    {
        /// <summary>
        /// A screen prints through the application template among its downloaded files.
        /// </summary>
        public static bool HasPrintingTemplate(Screen screen)
        {
            var name = screen.AppTemplateName;
            return !string.IsNullOrEmpty(name) && File.Exists(screen.GetFilePath(name));
        }
    }
}
