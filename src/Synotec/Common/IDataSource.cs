/*
 * A data source exposes its id, name, external id, last-update time and loaded column indexes. It
 * also gives header configs through a get and set pair, its choices and sort order, and a row
 * interaction made of a type, a target and a column. Per-row lookups return display text for a
 * RowDisplayPosition and a ScreenDesignInteraction. FilterChoices builds a narrowed choice list
 * from row formulas, values to keep and a value column.
 */
using System;
using System.Collections.Generic;

using TorriTia.Core.Model;

using Synotec.Common.ServiceModel.Screens;

namespace Synotec.Common
{
    public interface IDataSource
    {
        Guid Id { get; set; }

        string Name { get; set; }

        string ExternalId { get; set; }

        DateTime LastUpdated { get; set; }

        List<int> LoadedColumnIndexes { get; set; }

        List<SelectChoice> Choices { get; }

        List<HeaderConfig> GetHeaderConfigs();

        void SetHeaderConfigs(List<HeaderConfig> headers);

        string GetTextForDisplayAt(RowData item, RowDisplayPosition displayAt);

        List<SelectChoice> FilterChoices(List<RowFormula> filters, List<string> alwaysShowValues, int valueColumn, HashSet<string> previousAnswersToFilter);

        string GetDateFormat();

        List<RowSortOrder> SortOrder { get; }

        InteractionType Interaction { get; set; }

        string InteractTarget { get; set; }

        int InteractColumn { get; set; }

        ScreenDesignInteraction GetInteractionForRow(RowData item);
    }
}
