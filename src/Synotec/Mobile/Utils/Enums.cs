/*
 * Names app event kinds, binding targets and stretch directions. BindTarget puts None last at 10,
 * so its default value is Text.
 */
namespace Synotec.Mobile.Utils
{
    public enum AppEventType
    {
        UserAction,
        SystemAction,
        WaitForPresenter,
        UIControlState,
        StateDump,
        UserLogin
    }

    public enum BindTarget
    {
        Text,
        Date,
        Time,
        Caption,
        Hint,
        Enabled,
        Command,
        Visible,
        Valid,
        ImagePath,
        None
    }

    public enum StretchTransform
    {
        Diagonal,
        Horizontal,
        Vertical
    }
}
