/*
 * Settings screen whose Presenter property casts the base presenter to SettingsPR; construction
 * loads the markup and calls Move_L(1).
 */
using Synotec.Mobile.Presenters;
using System.Windows.Controls;
using System.Windows;

namespace Synotec.Win.Pages
{
    public partial class SettingsPage : ShelledPageBase
    {
        public new SettingsPR Presenter => (SettingsPR)base.Presenter;

        public SettingsPage()
        {
            InitializeComponent();
            Move_L(1);
        }
    }
}
