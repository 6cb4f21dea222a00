/*
 * Pairs display text, from ToString, with an Icon string.
 */
namespace Synotec.Common.ServiceModel.Screens
{
    public interface IDisplayable
    {
        string ToString();

        string Icon { get; }
    }
}
