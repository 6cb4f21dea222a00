using System;
using System.Collections.Generic;
using System.Windows;

namespace Synotec.Common
{
    /// <summary>
    /// Describes one data-source column; DataType decides how FastSort and FilterAndDistinct
    /// compare and filter its cells.
    /// </summary>
    public class HeaderConfig
    {
        public string Name { get; set; }
        public ItemDataType DataType { get; set; }
        public string Format { get; set; }
        public RowDisplayPosition DisplayAt { get; set; }
        public Guid? RefId { get; set; }
        public bool DisableFilter { get; set; }
        public string DownloadImagesFormula { get; set; }
        public List<ServiceModel.Screens.ScreenDesignDisplayRule> DisplayRules { get; set; }
        public bool? IsPersonalData { get; set; }
        /// <summary>
        /// The name of the data-source column this header shows.
        /// </summary>
        public string BoundColumn { get; set; }
        public ServiceModel.Screens.ScreenDesignFontStyle CellStyle { get; set; }
        public string CellColor { get; set; }
        /// <summary>
        /// Tried in order; the first whose Rule holds for a row gives that row's cell Style, Colour
        /// or Interaction.
        /// </summary>
        public List<ServiceModel.Screens.ScreenDesignRules> CellStyleConditions { get; set; }
        public List<ServiceModel.Screens.ScreenDesignRules> CellColourConditions { get; set; }
        public List<ServiceModel.Screens.ScreenDesignRules> ChangeInteractionConditions { get; set; }
        public override string ToString()
        {
            return $"{Name}: {DataType} {Format}";
        }
    }
}
