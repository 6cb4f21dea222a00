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
        public override string ToString()
        {
            return $"{Name}: {DataType} {Format}";
        }
    }
}
