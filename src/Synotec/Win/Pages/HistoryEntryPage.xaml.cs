using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Effects;
using System.Net.Http;
using System.Windows.Media.Animation;
using System.Xml.Linq;
using Synotec.Mobile.Presenters;
using Synotec.Mobile.UI;

namespace Synotec.Win.Pages
{
	public partial class HistoryEntryPage : ShelledPageBase
	{
        public new HistoryEntryPR Presenter { get { return (HistoryEntryPR)base.Presenter; } }

        public HistoryEntryPage()
        {
            InitializeComponent();
        }

        /// <summary>
        /// The entry is loaded once the presenter is initialised, so the page is filled at once.
        /// </summary>
        protected override void AttachPage()
        {
            entry_active();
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
                // One row per answer (its question above it), even when the answer is empty. This
                // keeps row order matched to answer order.
                this.Answers.RowDefinitions.Add(new RowDefinition() { Height = GridLength.Auto });

                // Answers that are not labels give null here and are skipped inside AddResponse.
                this.AddResponse(widget.TitleText, widget.AnswerElement as VLabel);
            }
        }

        private void AddResponse(VLabel question, VLabel label)
        {
            if (label == null) return;

            TextBlock title = new TextBlock();
            title.Text = question?.Text;
            title.FontWeight = FontWeights.SemiBold;
            title.TextWrapping = TextWrapping.Wrap;

            TextBox view = new TextBox();
            view.Text = label.Text;
            view.HorizontalAlignment = System.Windows.HorizontalAlignment.Stretch;
            view.VerticalAlignment = VerticalAlignment.Stretch;
            // Read-only, but spell check stays on, so misspellings in answers are still
            // underlined.
            view.IsReadOnly = view.SpellCheck.IsEnabled = true;
            view.TextWrapping = TextWrapping.Wrap;
            view.Foreground = this.FormName.Foreground;

            StackPanel grid = new StackPanel();
            grid.Margin = new Thickness(10, 5, 10, 5);
            grid.Children.Add(title);
            grid.Children.Add(view);
            // Last column, and the row just added for this answer, so this must run after that row
            // is added.
            Grid.SetColumn(grid, this.Answers.ColumnDefinitions.Count - 1);
            Grid.SetRow(grid, this.Answers.RowDefinitions.Count - 1);

            this.Answers.Children.Add(grid);
        }
    }
}
