using Synotec.Mobile.UI.Objects;
using Synotec.Win.UI.Controls;
using System;
using System.Windows;
using System.Windows.Controls;

namespace Synotec.Mobile.UI
{
    /// <summary>
    /// Navigation bar layout with a title label, a title image and up to four buttons.
    /// </summary>
    public class VNavBar : VLayout
    {
        ShellWindow _shell = null;

        VLabel lbTitle = null;

        VImage imgTitle = null;

        VButton btnBack = null;

        VButton btnLeft1 = null;

        VButton btnRight1 = null;

        VButton btnRight2 = null;

        string[] _vBgColors = null;

        Func<string[]> _vBgColorsFn = null;



        /// <summary>
        /// <para>
        /// Attaches to Winui PrimaryArea object...
        /// </para>
        /// </summary>
        /// <param name="shell">
        /// <para>
        /// A Controls.ShellWindow 
        /// object...
        /// </para>
        /// </param>
        public void Attach(ShellWindow shell)
        {
            _shell = shell;

            // The shell joins the bar to its NavBar row (title, image, buttons) and shows it
            // again when its page comes back.
            if (_shell != null)
                _shell.ShowNavBar(this);

            // Every Attach replaces IconBg with a new VView.
            IconBg = new VView()
            {
                BgColor = "#00FF00",
            };

            UpdateUI();
        }



        public override bool UpdateUI()
        {
            // Requires Title, TitleImage and the native element to be set, because each is
            // dereferenced below without a null check. The base update runs first.
            base.UpdateUI();

            Title.BgColor = BgColor;
            TitleImage.BgColor = BgColor;

            // Visible consults VisibleFn, so a bound function can hide the bar on each update.
            if (Visible == false)
                _element.Visibility = System.Windows.Visibility.Collapsed;
            else
                _element.Visibility = System.Windows.Visibility.Visible;

            // NavTitle is a TextBlock, which a VLabel cannot drive, so the title text goes here.
            if (_shell != null)
                _shell.NavTitle.Text = Title.Text;

            foreach (var btn in new[] { btnBack, btnLeft1, btnRight1, btnRight2 })
            {
                if (btn?.ToNative() != null)
                    btn.ToNative().Visibility = btn.Visible ? System.Windows.Visibility.Visible : System.Windows.Visibility.Collapsed;
            }

            UpdateBg();

            return true;
        }

        private void UpdateBg()
        {
            MainArea.BgColor = BgColor;
        }

        public void DetachBtns()
        {
            // Only btnBack is checked by the caller, so the other buttons are checked here before
            // they are detached.
            btnBack.Detach();
            if (btnLeft1 != null)
                btnLeft1.Detach();
            if (btnRight1 != null)
                btnRight1.Detach();
            if (btnRight2 != null)
                btnRight2.Detach();
        }

        public override void Detach()
        {
            // Title and TitleImage are detached only when they are set.
            if (lbTitle != null)
                lbTitle.Detach();
            if (imgTitle != null)
                imgTitle.Detach();

            //if NavBar has been already attached to
            //a native object, and it is then detached...
            if (btnBack != null && _element != null)
                DetachBtns();

            // Runs last so that _element is still set when the button check above runs.
            base.Detach();
        }



        /// <summary>
        /// The bar's background area, coloured with the bar.
        /// </summary>
        public VView MainArea { get; } = new VView();

        public VView IconBg { get; set; }

        public VLabel Title
        {
            get
            {
                return lbTitle;
            }
            set
            {
                lbTitle = value;
            }
        }

        public VImage TitleImage
        {
            get
            {
                return imgTitle;
            }
            set
            {
                imgTitle = value;
            }
        }

        public VButton BackBtn
        {
            get
            {
                return btnBack;
            }
            set
            {
                btnBack = value;
            }
        }

        /// <summary>
        /// Public names count from 0 while the fields count from 1: LeftBtn0 is btnLeft1, RightBtn0
        /// is btnRight1 and RightBtn1 is btnRight2.
        /// </summary>
        public VButton LeftBtn0
        {
            get
            {
                return btnLeft1;
            }
            set
            {
                btnLeft1 = value;
            }
        }

        public VButton RightBtn0
        {
            get
            {
                return btnRight1;
            }
            set
            {
                btnRight1 = value;
            }
        }

        public VButton RightBtn1
        {
            get
            {
                return btnRight2;
            }
            set
            {
                btnRight2 = value;
            }
        }

        public string[] BgColors
        {
            get
            {
                if (BgColorsFn != null)
                    return BgColorsFn();

                return _vBgColors;
            }
            set
            {
                _vBgColors = value;
            }
        }

        public Func<string[]> BgColorsFn
        {
            get
            {
                return _vBgColorsFn;
            }
            set
            {
                _vBgColorsFn = value;
            }
        }
    }
}
