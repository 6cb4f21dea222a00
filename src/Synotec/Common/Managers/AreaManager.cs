using System.Collections.Generic;
using Synotec.Common.ServiceModel.Screens;
using Synotec.Common.Utils;
using TorriTia.Core.Model.Condition;

namespace Synotec.Common.Managers
{
    /// <summary>
    /// Fills the texts of a screen's areas (titles, buttons, lines) for display.
    /// </summary>
    public static class AreaManager
    {
        /// <summary>
        /// The design text with its placeholders and formulas evaluated against the context and,
        /// when given, the data-source row and its headers; null when there is no text.
        /// </summary>
        public static string ParseContent(EvaluationContext ec, RowData dsItem, List<HeaderConfig> headers, ScreenDesignTranslationText content)
        {
            if (content?.Text == null)
                return null;
            return ec.EvalText(content.Text, dsItem, headers);
        }
    }
}
