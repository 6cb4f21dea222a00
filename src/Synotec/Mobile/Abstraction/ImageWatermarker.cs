/*
 * Holds the settings a platform watermarker draws with (text source, background colour, font style
 * and corner alignment) and leaves stamping an image file and clearing the instance to subclasses.
 */
using System;
using Synotec.Common;
using Synotec.Common.ServiceModel.Screens;

namespace Synotec.Mobile.Abstraction {
    public abstract class ImageWatermarker {

        public const int EDGEOFFSET = 10;
        public const int PADDING = 10;

        /// <summary>
        /// Unset getters fall back to defaults: empty text, translucent white and a new font style,
        /// which is built fresh on each read while unset.
        /// </summary>
        private Func<string> _textFn;
        public Func<string> TextFn {
            get { return _textFn ?? (() => string.Empty); }
            set { _textFn = value; }
        }

        private string _bgColor;
        public string BgColor {
            get { return _bgColor ?? "rgba(255, 255, 255, .55)"; }
            set { _bgColor = value; }
        }

        private ScreenDesignFontStyle _style;
        public ScreenDesignFontStyle Style {
            get { return _style ?? new ScreenDesignFontStyle(); }
            set { _style = value; }
        }

        private ScreenDesignAlignment _alignment = ScreenDesignAlignment.BottomLeft;
        public ScreenDesignAlignment Alignment {
            get { return _alignment; }
            set { _alignment = value; }
        }

        public abstract void ApplyToFile(string filePath);

        public abstract void ClearInstance();
    }
}
