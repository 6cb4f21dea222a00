using System;
using System.Linq;
using Synotec.Mobile;
using Synotec.Mobile.Presenters;
using Synotec.Mobile.Models;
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
                // separator. A full path is used as given.
                return ((ImagePath == null || File.Exists(Path.Combine(ExternalRootDirectory + "images/", ImagePath))));
            }
        }

        /// <summary>
        /// The folder whose "images/" holds the images shown (the program's data folder).
        /// </summary>
        public string ExternalRootDirectory
        {
            get { return AppSettings.DataDirectory + Path.DirectorySeparatorChar; }
        }
        #endregion

        /// <summary>
        /// The first parameter is the path of the image to show: a full path, or one under the data
        /// folder's "images/".
        /// </summary>
        protected override void InitialiseModel(object[] parameters)
        {
            Model = new Object();
            ImagePath = parameters?.OfType<string>().FirstOrDefault();
            Page = new ImageDisplayVPage();
        }

        /// <summary>
        /// Shows the not-found icon when the path is null or the file is missing.
        /// </summary>
        protected override void InitialisePage()
        {
            // If the app wants to display an image, but hasn't given us a path to get it from, show a 'not found' image.
            if (!IsImageValid)
                Page.Image.Path = "icons/image_not_found.png";
            else if (ImagePath == null)
                Page.Image.Path = "icons/image_not_found.png";
            else
                Page.Image.Path = Path.Combine(ExternalRootDirectory + "images/", ImagePath);

            this.Title = Strings.Display_Image;
        }
    }
}
