/*
 * Extension helpers that turn screen-design records into view settings. They build or restyle
 * buttons, map design font styles to a view font style, size and colour, and convert a geo
 * position to a map annotation. ToVButton sets spacing and images, then calls ApplyDesign for
 * colours, border, title and visibility, and sets the link only after that call. ApplyDesign, in
 * turn, clears the link. ApplyDesignStyle chains ToVTextStyle and ToTextSize and then picks a text
 * colour per style.
 */
using Synotec.Common;
using Synotec.Common.ServiceModel.Screens;
using Microsoft.CSharp.RuntimeBinder;
using System;

namespace Synotec.Mobile.UI
{
    public static class ScreenDesignUtils
    {
        /// <summary>
        /// Returns true only for the interaction types listed below, and only when their relevant
        /// text field is non-blank. Every other type returns false.
        /// </summary>
        public static bool OpensScreenWithFormulaParameter(this ScreenDesignInteraction interaction)
        {
            switch (interaction.Type)
            {
                case ScreenDesignInteractionEnum.OpenFormularScreen:
                case ScreenDesignInteractionEnum.SaveFormular:
                    // For the formula types, the only thing checked is the target procedure name.
                    return !string.IsNullOrWhiteSpace(interaction.TargetScreenFormularProcName);

                case ScreenDesignInteractionEnum.OpenForm:
                case ScreenDesignInteractionEnum.OpenList:
                case ScreenDesignInteractionEnum.OpenMultipleList:
                case ScreenDesignInteractionEnum.OpenReadonlyMultipleList:
                    // For these types, either a non-blank input-action JSON or a non-blank
                    // parameter formula is enough.
                    return !string.IsNullOrWhiteSpace(interaction.TargetScreenInputActionJson) || !string.IsNullOrWhiteSpace(interaction.TargetScreenParamFormula);
            }

            return false;
        }


        #region ScreenDesignButton api
        /// <summary>
        /// Margins and padding are passed in top, right, bottom, left order. index is handed on to
        /// ApplyDesign, where index 0 keeps the button visible.
        /// </summary>
        public static VButton ToVButton(this ScreenDesignButton sbtn, VSize size, int index = 0)
        {
            var vbtn = new VButton()
            {
                Margin = new VSpacing(sbtn.MarginTop, sbtn.MarginRight, sbtn.MarginBottom, sbtn.MarginLeft),
                Padding = new VSpacing(sbtn.PaddingTop, sbtn.PaddingRight, sbtn.PaddingBottom, sbtn.PaddingLeft),
                FillParent = sbtn.FillParent,
                Image = sbtn.IconBase64,
                ImageRight = sbtn.IconRight
            };

            // Must run before the link is set, because ApplyDesign resets IsLink and LinkUrl. It
            // also re-applies both images from the design.
            vbtn.ApplyDesign(sbtn, size, index);

            // A blank or whitespace LinkUrl leaves the button as a normal button.
            if (!string.IsNullOrWhiteSpace(sbtn.LinkUrl))
            {
                vbtn.IsLink = true;
                vbtn.LinkUrl = sbtn.LinkUrl;
            }

            return vbtn;
        }

        /// <summary>
        /// Restyles an existing button in place. It resets any link first, so it can also be reused
        /// on a button that was a link. Font, label and visibility change only for the Standard and
        /// Small sizes; any other size leaves them as they were.
        /// </summary>
        public static void ApplyDesign(this VButton vbtn, ScreenDesignButton sbtn, VSize size, int index = 0)
        {
            vbtn.IsLink = false;
            vbtn.LinkUrl = null;
            vbtn.BackgroundColour = sbtn.BackgroundColour;
            vbtn.FontColour = sbtn.FontColour;
            // The standard radius applies only when no explicit radius is given. For example,
            // BorderRadius 0 with StandardBorderRadius 1 gives true, while BorderRadius 4 gives
            // false whatever the standard value is.
            vbtn.StandardBorderRadius = (sbtn.BorderRadius == 0 && sbtn.StandardBorderRadius > 0);
            vbtn.BorderRadius = sbtn.BorderRadius;
            vbtn.HasBorder = sbtn.HasBorder;
            vbtn.Image = sbtn.IconBase64;
            vbtn.ImageRight = sbtn.IconRight;
            vbtn.ImageRightOffset = sbtn.IconRightOffset;
            vbtn.ImageRightSize = sbtn.IconRightSize;

            // The first button, index 0, is always shown, whatever its font style says.
            var isfirst = index == 0;
            switch (size)
            {
                case VSize.Standard:
                    {
                        // ToTextSize is called without a medium size, so it yields 0 for every
                        // style here and only the font style tells sizes apart.
                        vbtn.Font = sbtn.StandardFontStyle.ToVTextStyle();
                        vbtn.FontSize = sbtn.StandardFontStyle.ToTextSize();
                        vbtn.Label.Strings = [sbtn.ButtonTitle];
                        // Other buttons are hidden at Standard size when their standard style is
                        // None or Hidden.
                        vbtn.Visible = isfirst || (sbtn.StandardFontStyle != ScreenDesignFontStyle.None && sbtn.StandardFontStyle != ScreenDesignFontStyle.Hidden);

                        break;
                    }

                case VSize.Small:
                    {
                        // A Small style of None falls back to the standard style for both font and
                        // size.
                        vbtn.Font = (sbtn.SmallFontStyle != ScreenDesignFontStyle.None ? sbtn.SmallFontStyle : sbtn.StandardFontStyle).ToVTextStyle();
                        vbtn.FontSize = (sbtn.SmallFontStyle != ScreenDesignFontStyle.None ? sbtn.SmallFontStyle : sbtn.StandardFontStyle).ToTextSize();
                        // A null or empty small title falls back to the main button title.
                        vbtn.Label.Strings = string.IsNullOrEmpty(sbtn.SmallTitle) ? [sbtn.ButtonTitle] : [sbtn.SmallTitle];
                        // Unlike the Standard case, only None hides the button here. A small style
                        // of Hidden still counts as visible.
                        vbtn.Visible = isfirst || sbtn.SmallFontStyle != ScreenDesignFontStyle.None;
                        break;
                    }
            }            
        }
        #endregion


        #region ScreenDesignFontStyle api

        /// <summary>
        /// Maps each design style to one of four view font styles by its size group. Unlisted
        /// styles, such as None or Hidden, become Normal.
        /// </summary>
        public static VFontStyle ToVTextStyle(this ScreenDesignFontStyle style)
        {
            switch (style)
            {
                case ScreenDesignFontStyle.NormalNavy:
                    return VFontStyle.Normal;

                case ScreenDesignFontStyle.MediumNavy:
                case ScreenDesignFontStyle.MediumDarkGrey:
                case ScreenDesignFontStyle.MediumRed:
                case ScreenDesignFontStyle.MediumOrange:
                    return VFontStyle.Medium;

                case ScreenDesignFontStyle.LargeNavy:
                case ScreenDesignFontStyle.LargeWhite:
                case ScreenDesignFontStyle.LargeNavyBold:
                    return VFontStyle.Large;

                case ScreenDesignFontStyle.SmallBlue:
                case ScreenDesignFontStyle.SmallDarkRed:
                case ScreenDesignFontStyle.SmallGrey:
                    return VFontStyle.Small;

                default:
                    return VFontStyle.Normal;
            }
        }


        /// <summary>
        /// Size is relative to the caller's medium size. Medium styles return it unchanged, Large
        /// styles scale it by 1.33 and truncate, Small styles return the negated offset, and
        /// everything else returns 0. For example, mediumSize 15 gives 15 for Medium, (int)19.95 =
        /// 19 for Large, and offset 2 gives -2 for Small. With the defaults, every style gives 0.
        /// </summary>
        public static int ToTextSize(this ScreenDesignFontStyle style, int mediumSize = 0, int offset = 0)
        {
            switch (style)
            {
                case ScreenDesignFontStyle.NormalNavy:
                    return 0;

                case ScreenDesignFontStyle.MediumNavy:
                case ScreenDesignFontStyle.MediumDarkGrey:
                case ScreenDesignFontStyle.MediumRed:
                case ScreenDesignFontStyle.MediumOrange:
                    return mediumSize;

                case ScreenDesignFontStyle.LargeNavy:
                case ScreenDesignFontStyle.LargeWhite:
                case ScreenDesignFontStyle.LargeNavyBold:
                    return (int)(mediumSize * 1.33);

                case ScreenDesignFontStyle.SmallBlue:
                case ScreenDesignFontStyle.SmallDarkRed:
                case ScreenDesignFontStyle.SmallGrey:
                    return -offset;

                default:
                    return 0;
            }
        }
        #endregion


        #region VLabel api
        /// <summary>
        /// -1 works as a "not given" marker. Only when both arguments are -1 does the size come
        /// from ToTextSize's zero defaults. If just one is supplied, the other passes through as
        /// -1: with mediumSize 16 and offset left at -1, a Small style gets size 1.
        /// </summary>
        public static void ApplyDesignStyle(this VLabel label, ScreenDesignFontStyle style, int mediumSize = -1, int offset = -1)
        {
            if (mediumSize == -1 && offset == -1)
            {
                label.Font = style.ToVTextStyle();
                label.FontSize = style.ToTextSize();
            }
            else
            {
                label.Font = style.ToVTextStyle();
                label.FontSize = style.ToTextSize(mediumSize, offset);
            }

            // Styles not listed here, such as None or Hidden, leave the label's colour unchanged.
            // FontBold is only ever set to true, never cleared.
            switch (style)
            {
                case ScreenDesignFontStyle.NormalNavy:
                case ScreenDesignFontStyle.MediumNavy:
                case ScreenDesignFontStyle.LargeNavy:
                    label.TextColour = Colour.DarkBlue;
                    break;

                case ScreenDesignFontStyle.LargeWhite:
                    label.TextColour = Colour.White;
                    break;

                case ScreenDesignFontStyle.LargeNavyBold:
                    label.TextColour = Colour.DarkBlue;
                    label.FontBold = true;
                    break;

                case ScreenDesignFontStyle.SmallBlue:
                    label.TextColour = Colour.Blue;
                    break;

                case ScreenDesignFontStyle.SmallDarkRed:
                    label.TextColour = Colour.DarkRed;
                    break;

                case ScreenDesignFontStyle.SmallGrey:
                    label.TextColour = Colour.Grey;
                    break;

                case ScreenDesignFontStyle.MediumDarkGrey:
                    label.TextColour = Colour.DarkGrey;
                    break;

                case ScreenDesignFontStyle.MediumRed:
                    label.TextColour = Colour.IntenzeRed;
                    break;
                    
                case ScreenDesignFontStyle.MediumOrange:                    
                    label.TextColour = Colour.LightBrown;
                    break;
            }
        }
        #endregion


        /// <summary>
        /// A null position gives a null annotation instead of throwing. Only latitude and longitude
        /// are copied.
        /// </summary>
        public static VMapAnnotation ToVMapAnnotation(this GeoPosition gp)
        {
            return gp == null ? null : new VMapAnnotation
            {
                Latitude = gp.Latitude,
                Longitude = gp.Longitude
            };
        }
    }
}
