/*
 * Gives the app's default colours, sizes, margins and feature flags as virtual members, so a
 * subclass overrides only the values it changes, while the three font sizes are abstract and must
 * always be supplied. Colours are returned as hex strings with a leading #, in six- or eight-digit
 * form.
 */
using Synotec.Common;

namespace Synotec.Mobile.Abstraction
{
    /// <summary>
    /// A collection of some base styling constants that can be 
    /// overridden or added to by consumers of this library
    /// </summary>
    public abstract class StylesBase
    {
        public readonly string DefaultDateTimeDisplayFormat;

        /// <summary>
        /// Text colours, where the medium-dark value (#333333) is darker than the dark one
        /// (#666666).
        /// </summary>
        public virtual string Color_TextDark { get { return "#666666"; } }
        public virtual string Color_TextMediumDark { get { return "#333333"; } }
        public virtual string Color_TextLight { get { return "#FFFFFF"; } }
        public virtual string Color_TextValidation { get { return "#F17027"; } }
        public virtual string Color_ListBackground_1 { get { return "#F0F0F0"; } }
        public virtual string Color_ListBackground_2 { get { return "#FFFFFF"; } }
        /// <summary>
        /// These two use the eight-digit form and share their value with
        /// Color_DefaultTitleTextColor.
        /// </summary>
        public virtual string Color_QuestionTextBg { get { return "#FF000000"; } }
        public virtual string Color_ValidationBg { get { return "#FF000000"; } }
        public virtual string Color_Hyperlink { get { return "#411EFF"; } }

        public virtual string Color_DefaultBg1 { get { return "#CCCCCC"; } }
        public virtual string Color_DefaultBg2 { get { return "#333333"; } }
        public virtual string Color_DefaultBg3 { get { return "#666666"; } }
        public virtual string Color_DefaultTitleTextColor { get { return "#FF000000"; } }

        public virtual string Color_DefaultBtnBg { get { return "#2997CD"; } }
        public virtual string Color_ForgotLink { get { return "#244C8B"; } }


        public virtual string Color_RedBtnBg { get { return "#C20B0B"; } }
        public virtual string Color_GreenBtnBg { get { return "#69A840"; } }
        public virtual string Color_SignInBtnBg { get { return "#428BCA"; } }
        public virtual string Color_NewUserBtnBg { get { return "#2C82B0"; } }

        public virtual string Color_UnSelectedBg { get { return "#CECCCC"; } }
        public virtual string Color_Overdue { get { return "#851010"; } }

        /// <summary>
        /// Defaults to Classic unless a subclass overrides it.
        /// </summary>
        public virtual AppTheme UI_Theme { get { return AppTheme.Classic; } }

        /// <summary>
        /// Abstract, so every concrete style must supply small, medium and large font sizes.
        /// </summary>
        public abstract int FontSize_S { get; }
        public abstract int FontSize_M { get; }
        public abstract int FontSize_L { get; }
        /// <summary>
        /// Both image flags default to true, and a subclass returns false to turn either off.
        /// </summary>
        public virtual bool HasCustomIcons { get { return true; } }
        public virtual bool HasImageBackground { get { return true; } }
        public virtual int ScreenXMargin { get { return 12; } }
        public virtual int ScreenTopMargin { get { return 12; } }
        public virtual int IconSize { get { return 80; } }
        public virtual int ThumbSize { get { return 180; } }
        /// <summary>
        /// False by default; the navigation's demo sign-in reads a DemoAllowed flag from
        /// AppConfig.Styles, and when it is not true it shows the demo-page error and a try-again
        /// warning.
        /// </summary>
        public virtual bool DemoAllowed { get { return false; } }

    }
}
