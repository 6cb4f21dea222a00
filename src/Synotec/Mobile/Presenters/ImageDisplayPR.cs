using System;
using System.Linq;
using Synotec.Mobile;
using Synotec.Mobile.Presenters;
using Synotec.Mobile.Models;
using Synotec.Mobile.Repository;
using Synotec.Mobile.UI;
using TinyMessenger;
using System.Linq.Expressions;
using System.IO;
using Synotec.Common;
using Synotec.Resources;

namespace Synotec.Mobile.Presenters
{
    public class ImageDisplayVPage : VPage
    {
        public VImage Image { get; set; }
    }

    public class ImageDisplayPR : PagePresenterBase<Object, ImageDisplayVPage>
    {
        #region Properties
        public string ImagePath;

        /// <summary>
        /// Also true when no path is set, so InitialisePage checks for null separately.
        /// </summary>
        public bool IsImageValid
        {
            get
            {
                // ExternalRootDirectory is joined by plain concatenation, so it must end with a
                // separator.
                return ((ApplicationModel.ImageDisplayPagePath == null || File.Exists(ApplicationModel.ExternalRootDirectory + "images/" + ApplicationModel.ImageDisplayPagePath)));
            }
        }
        #endregion
        protected override void InitialiseModel(object[] parameters)
        {
        }

        /// <summary>
        /// Shows the not-found icon when the path is null or the file is missing.
        /// </summary>
        protected override void InitialisePage()
        {
            // If the app wants to display an image, but hasn't given us a path to get it from, show a 'not found' image.
            if (!IsImageValid)
                Page.Image.ResourceName = "icons/image_not_found.png";
            else if (ApplicationModel.ImageDisplayPagePath == null)
                Page.Image.ResourceName = "icons/image_not_found.png";
            else
                Page.Image.AbsoluteFilePath = ApplicationModel.ExternalRootDirectory + "images/" + ApplicationModel.ImageDisplayPagePath;

            this.Title = Strings.Display_Image;
        }
    }
}
