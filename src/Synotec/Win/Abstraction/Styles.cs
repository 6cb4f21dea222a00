/*
 * Fixed desktop styles: fonts of 12, 18 and 24 for small, medium and large, and a gray question
 * background given as a WPF #AARRGGBB color string.
 */
using System.Windows.Media;
using Synotec.Mobile;
using Synotec.Mobile.Abstraction;

namespace Synotec.Win.Abstraction
{
    public class Styles : StylesBase
    {
        public override int FontSize_S { get { return 12; } }
        public override int FontSize_M { get { return 18; } }
        public override int FontSize_L { get { return 24; } }

        public override string Color_QuestionTextBg { get { return Colors.Gray.ToString(); } }
    }
}
