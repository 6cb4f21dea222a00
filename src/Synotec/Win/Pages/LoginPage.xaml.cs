/*
 * Login screen whose Presenter property casts the base presenter to LoginPR; construction calls
 * Move_R(1, 20), then Move_L(1).
 */
using Synotec.Mobile.Presenters;
using static Synotec.Mobile.Presenters.LoginPR;

namespace Synotec.Win.Pages
{
    public partial class LoginPage: ShelledPageBase
    {
        public new LoginPR Presenter => (LoginPR)base.Presenter;

        public LoginPage()
        {
            InitializeComponent();
            Move_R(1, 20);
            Move_L(1);
        }
    }
}
