/*
 * Implements IDataSource with settable properties and fixed answers, so a form can read a data
 * source's choices without a store behind it.
 */
using System;
using System.Collections.Generic;
using Synotec.Common;
using Synotec.Common.ServiceModel.Screens;
using TorriTia.Core.Model;

namespace Tests.Engine
{
    /// <summary>
    /// A data source holding only a name and its choices, for forms that read them.
    /// </summary>
    internal class TestDataSource : IDataSource
    {
        public TestDataSource(string name, params SelectChoice[] choices)
        {
            Name = name;
            // Copies the params array into a new list, so a call with no choices gives an empty
            // list.
            Choices = new List<SelectChoice>(choices);
        }

        public Guid Id { get; set; }
        public string Name { get; set; }
        public string ExternalId { get; set; }
        public DateTime LastUpdated { get; set; }
        public List<int> LoadedColumnIndexes { get; set; }
        public List<SelectChoice> Choices { get; }
        /// <summary>
        /// Each call returns a new empty list, and SetHeaderConfigs discards whatever it is given.
        /// </summary>
        public List<HeaderConfig> GetHeaderConfigs() => new List<HeaderConfig>();
        public void SetHeaderConfigs(List<HeaderConfig> headers) { }
        public string GetTextForDisplayAt(RowData item, RowDisplayPosition displayAt) => null;
        /// <summary>
        /// Ignores every argument and returns the Choices list itself, so a change made through the
        /// result also changes this source.
        /// </summary>
        public List<SelectChoice> FilterChoices(List<RowFormula> filters, List<string> alwaysShowValues, int valueColumn, HashSet<string> previousAnswersToFilter) => Choices;
        public string GetDateFormat() => null;
        public List<RowSortOrder> SortOrder { get; } = new List<RowSortOrder>();
        public InteractionType Interaction { get; set; }
        public string InteractTarget { get; set; }
        public int InteractColumn { get; set; }
        public ScreenDesignInteraction GetInteractionForRow(RowData item) => null;
    }
}
