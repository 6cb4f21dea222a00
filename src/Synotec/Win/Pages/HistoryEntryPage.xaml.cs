using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Effects;
using System.Net.Http;
using System.Windows.Media.Animation;
using System.Xml.Linq;
using Synotec.Mobile.Presenters;
using Synotec.Mobile.Widgets.Base;
using Synotec.Mobile.UI;

namespace Synotec.Win.Pages
{
	public partial class HistoryEntryPage : ShelledPageBase
	{
        public HistoryEntryPR Presenter { get { return (HistoryEntryPR)this.PagePresenter; } }

        /// <summary>
        /// Subscribes before checking IsActive so activation between the two steps is not missed.
        /// An entry that is already active is filled at once.
        /// </summary>
        protected override void AttachPage()
        {
            this.Presenter.ActiveEntry.ActiveChanged += entry_active;

            if (this.Presenter.ActiveEntry.IsActive) entry_active();
        }

        /// <summary>
        /// Rebuilds the header and answers from scratch. Children and rows are cleared first, so
        /// repeated activation does not duplicate them.
        /// </summary>
        private void entry_active()
        {
            this.ProviderName.Text = this.Presenter.ProviderName;
            this.FormName.Text = this.Presenter.FormName;
            this.FormVersion.Text = this.Presenter.FormVersion;
            this.CompletedBy.Text = this.Presenter.CompletedBy;
            this.StartedAt.Text = this.Presenter.StartedAt;
            this.CompletedAt.Text = this.Presenter.CompletedAt;

            this.Answers.Children.Clear();
            this.Answers.RowDefinitions.Clear();
            foreach(var widget in this.Presenter.Widgets) {
                // One row per widget, sized to its box height, even when the widget adds no
                // response. This keeps row order matched to widget order.
                this.Answers.RowDefinitions.Add(new RowDefinition() { Height =  new GridLength(widget.Element.BoxMetrics.Height)});

                // Widgets that are not labels give null here and are skipped inside AddResponse.
                this.AddResponse(widget.Element as VLabel);
            }
        }

        private void AddResponse(VLabel label)
        {
            if (label == null) return;

            // Empty answers get no text box, and their row stays blank.
            if (string.IsNullOrEmpty(label.ActualText)) return;

            TextBox view = new TextBox();
            view.Text = label.ActualText;
            view.HorizontalAlignment = System.Windows.HorizontalAlignment.Stretch;
            view.VerticalAlignment = VerticalAlignment.Stretch;
            // Read-only, but spell check stays on, so misspellings in answers are still
            // underlined.
            view.IsReadOnly = view.SpellCheck.IsEnabled = true;
            view.TextWrapping = TextWrapping.Wrap;
            view.UpdateLayout();
            view.FontStyle = label.Element.Attributes.FontStyle == Synotec.Mobile.Widgets.Base.FontStyle.Italic ? System.Windows.FontStyles.Italic : System.Windows.FontStyles.Normal;
            view.FontWeight = label.Element.Attributes.FontStyle == Synotec.Mobile.Widgets.Base.FontStyle.Bold ? System.Windows.FontWeights.Bold : System.Windows.FontWeights.Normal;
            view.FontSize = (double)label.ActualMetrics.TextSize;
            view.Foreground = this.FormName.Foreground;

            VElement parent = label.Element.Parent as VElement;
            // Alignment is copied only when the parent is not grid-positioned. Labels in a grid
            // keep the TextBox defaults.
            bool isInGrid = parent != null && parent.Attributes.Position == PositionType.Grid;
            if(!isInGrid) {
                view.VerticalContentAlignment = label.ActualAttributes.TextVerticalAlignment == TextVerticalAlignment.Bottom ? VerticalAlignment.Bottom : 
                label.ActualAttributes.TextVerticalAlignment == TextVerticalAlignment.Top ? VerticalAlignment.Top : VerticalAlignment.Center;
                view.HorizontalContentAlignment = label.ActualAttributes.TextAlignment == TextAlignment.Right ? HorizontalAlignment.Right : 
                label.ActualAttributes.TextAlignment == TextAlignment.Left ? HorizontalAlignment.Left : HorizontalAlignment.Center; 
            }

            Grid grid = new Grid();
            // Places the box at the label's recorded rectangle within Root. For example, Root 800
            // wide and a label Right of 600 give a right margin of 200.
            grid.Margin = new Thickness(label.ActualMetrics.X, label.ActualMetrics.Y, this.Root.ActualWidth - label.ActualMetrics.Right, this.Root.ActualHeight - label.ActualMetrics.Bottom);
            grid.Children.Add(view);
            // Last column, and the row just added for this widget, so this must run after that row
            // is added.
            Grid.SetColumn(grid, this.Answers.ColumnDefinitions.Count - 1);
            Grid.SetRow(grid, this.Answers.RowDefinitions.Count - 1);

            this.Answers.Children.Add(grid);
        }
    }
}
