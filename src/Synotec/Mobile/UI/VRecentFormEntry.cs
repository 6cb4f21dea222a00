using Synotec.Mobile.Models;

namespace Synotec.Mobile.UI
{
    /// <summary>
    /// The row template of the recent form entries list (history): the entry's title and form name
    /// on the left, its completion time on the right.
    /// </summary>
    public class VRecentFormEntry : VListItem
    {
        private HistoryEntry _theEntry;

        public HistoryEntry TheEntry
        {
            get { return _theEntry; }
            set
            {
                _theEntry = value;
                if (value == null)
                    return;

                TitleLeft.Text = value.DisplayTitle;
                SubLeft.Text = value.FormName;
                TitleRight.Text = value.CompleteTimeDisplay();
            }
        }
    }
}
