/*
 * Tests that screens built from a design read a data source of the local store. A listing sorts,
 * searches and filters its rows, a detail picks its lines by their visibility formulas and fills
 * their values from a row, and an icon board picks its tiles and decides what a tap on each one
 * opens. Orders seeds a data source with four rows, and Design stores a screen whose config is the
 * serialized layout and reads that screen back. The nested subclasses expose protected presenter
 * members to the tests, and InteractionTests reuses Design and these subclasses. xUnit never runs
 * two tests of the "Store" collection at the same time.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using ServiceStack.Text;
using Synotec.Common;
using Synotec.Common.ServiceModel.Mobile;
using Synotec.Common.ServiceModel.Screens;
using Synotec.Mobile.Models;
using Synotec.Mobile.Presenters;
using Tests.Data;
using Xunit;

namespace Tests.Screens
{
    /// <summary>
    /// Screens built from a design over a data source of the local store.
    /// </summary>
    [Collection("Store")]
    public class DesignedScreenTests : StoreTest
    {
        /// <summary>
        /// Makes a data source with three headers (Name, Status, City) and a row count of 4, then
        /// writes its rows to disk. It reads the source again after the rows are written and
        /// returns that fresh object, which is the one the tests read rows from.
        /// </summary>
        private DataSource Orders()
        {
            var id = Guid.NewGuid();
            var headers = new List<HeaderConfig> { new HeaderConfig { Name = "Name" }, new HeaderConfig { Name = "Status" }, new HeaderConfig { Name = "City" } };
            DataSource.FromDownload(new DataSourceData { Id = id, ExternalId = "orders", Name = "Orders", HeadersJsv = ServiceStackCommon.Serialize(headers), RowCount = 4 }, DateTime.Now, 1);
            var ds = DataSource.Get(id);
            // Each string is split on '|' into columns in header order, and its list position
            // becomes its Index. Row 0 is therefore Cid|Late|Paris and row 1 is Ann|Done|Paris,
            // which the detail tests rely on.
            ds.ShardRowsToDisk(new[] { "Cid|Late|Paris", "Ann|Done|Paris", "Bob|Late|Rome", "Dan|Open|Paris" }
                .Select((r, i) => new RowData { Index = i, Data = r.Split('|').ToList() }).ToList(), ds.AllColumnIndexes);
            return DataSource.Get(id);
        }

        /// <summary>
        /// A screen of the store with the design given.
        /// </summary>
        internal static T Design<T>(ScreenType type, object layout) where T : Screen, new()
        {
            // The layout parameter is typed object, so it is serialized with its runtime type
            // through layout.GetType(). The screen name is built from the enum name, for example
            // "Listing screen", and the icon board test expects that name as an AutoIcons tile's
            // text.
            var data = new ScreenData { Id = Guid.NewGuid(), ScreenKey = Guid.NewGuid(), ScreenType = type, Name = type + " screen", VersionNo = 1, ProviderId = 7, ConfigJsv = TypeSerializer.SerializeToString(layout, layout.GetType()) };
            // Stores the screen as a download would, then reads it back as the requested screen
            // type T.
            Screen.FromDownload(data, Transfer.PRIORITY_BG_LOW);
            return Screen.Get<T>(data.Id);
        }

        /// <summary>
        /// Each wrapper forwards to one protected presenter member so a test can drive the
        /// presenter without a page.
        /// </summary>
        internal class Listing : ListingPR
        {
            public void Init(params object[] p) => InitFromParameters(p);
            public void TapTitleBar(ScreenDesignButton btn) => RunInteraction(btn);
            public void ShowNavBar() => SetNavBar();
            public void TapNavButton(int index) => NavBtnTapped(index);
        }
        internal class Detail : DetailPR
        {
            /// <summary>
            /// Takes the screen id, the row and the data source, in that order.
            /// </summary>
            public void Init(params object[] p) => LoadModel(p);
            public void Start() => InitialisePage();
            // As a tap on the line's button does (OnActionTapped).
            public void Tap(DetailDesignControl line) => RunInteraction(line.RightBtn0.Interaction, LineValue(line), line.RightBtn0.Title.Text);
        }
        internal class Board : IconBoardPR { public void Init(params object[] p) => LoadModel(p); }

        /// <summary>
        /// The design binds title to column 0 and subtitle to column 1, and sorts ascending on
        /// header 0. The rows were stored as Cid, Ann, Bob, Dan, so sorted they read Ann, Bob, Cid,
        /// Dan.
        /// </summary>
        [Fact]
        public void Listing_ShowsTheDataSourceRowsSorted_SearchMatchesShownColumns_FilterStateNarrowsThem()
        {
            var ds = Orders();
            var screen = Design<ListingScreen>(ScreenType.Listing, new ListingDesign
            {
                Controls = new List<ListingDesignControl> { new ListingDesignControl { Type = ListingDesignControlType.rowLine, DataSource = "Orders", DSTitleBind = 0, DSSubtitleBind = 1, DSOrderBind = new RowSortOrder { Header = 0, Type = RowSortType.Asc } } }
            });
            var listing = new Listing();
            listing.Init(screen.Id);

            // The row line names its data source "Orders", and the listing finds the store's
            // source by that name.
            Assert.Equal(ds.Id, listing.DataSource.Id);
            Assert.Equal(new[] { "Ann", "Bob", "Cid", "Dan" }, listing.QueryRows().Select(r => r.Data[0]));

            // The search looks in the shown columns (title, subtitle), every word must match.
            listing.SearchText = "late";
            // Bob and Cid are the two rows whose Status (the subtitle) is Late, and they keep the
            // sort order.
            Assert.Equal(new[] { "Bob", "Cid" }, listing.QueryRows().Select(r => r.Data[0]));
            listing.SearchText = "paris";
            // Three rows are in Paris, but City (column 2) is neither title nor subtitle, so the
            // search finds nothing.
            Assert.Empty(listing.QueryRows());

            // The filter screen's state: City is Paris.
            listing.SearchText = null;
            // The filter is header 2 EQUALS Paris, marked in use, with the filter on. Bob (Rome)
            // drops out, leaving Ann, Cid and Dan in sorted order.
            listing.FilterLines = new FilterState { Filters = new List<RowFormula> { new RowFormula { Header = 2, FilterType = RowFilterType.EQUALS, DataValue = "Paris", InUse = true } }, On = true }.State;
            Assert.Equal(new[] { "Ann", "Cid", "Dan" }, listing.QueryRows().Select(r => r.Data[0]));
            // Turning FilterOn off keeps FilterLines but stops applying them, so all four rows
            // come back.
            listing.FilterOn = false;
            Assert.Equal(4, listing.QueryRows().Count);
        }

        /// <summary>
        /// Row 0 is Cid|Late|Paris.
        /// </summary>
        [Fact]
        public void Detail_LinesFollowTheirVisibilityFormula_ValuesFillFromTheRow()
        {
            var ds = Orders();
            var row = ds.Rows[0];
            var screen = Design<DetailScreen>(ScreenType.Detail, new DetailDesign
            {
                Controls = new List<DetailDesignControl>
                {
                    new DetailDesignControl { Type = DetailDesignControlType.titleBar },
                    new DetailDesignControl { Type = DetailDesignControlType.detailLine, Label = new ScreenDesignTranslationText { Text = "Where" }, Format = "{{Name}} in {{City}}" },
                    new DetailDesignControl { Type = DetailDesignControlType.detailLine, Label = new ScreenDesignTranslationText { Text = "Late" }, DeprecatedDSColumnBind = 1, Visibility = "`Status` == \"Late\"" },
                    new DetailDesignControl { Type = DetailDesignControlType.detailLine, Label = new ScreenDesignTranslationText { Text = "Done" }, Visibility = "`Status` == \"Done\"" }
                }
            });
            var detail = new Detail();
            detail.Init(screen.Id, row, ds);

            // The title bar yields no line. The Late line's formula holds for Cid but the Done
            // line's does not, so two lines remain.
            var lines = detail.BuildLines();
            Assert.Equal(new[] { "Where", "Late" }, lines.Select(l => detail.EvalText(l.Label)));
            // The Format placeholders take the row's Name and City columns by header name.
            Assert.Equal("Cid in Paris", detail.LineValue(lines[0]));
            // This line has no Format, so its value is column 1 through DeprecatedDSColumnBind.
            Assert.Equal("Late", detail.LineValue(lines[1]));

            // Another row: the Done line shows instead of the Late one.
            var done = new Detail();
            // Row 1 is Ann|Done|Paris.
            done.Init(screen.Id, ds.Rows[1], ds);
            Assert.Equal(new[] { "Where", "Done" }, done.BuildLines().Select(l => l.Label.Text));
        }

        [Fact]
        public void IconBoard_ShowsTilesWhoseFormulaHolds_TapRunsTheTilesInteraction()
        {
            // This screen exists only so that the AutoIcons tile has a screen of the user's to
            // stand for.
            var orders = Design<ListingScreen>(ScreenType.Listing, new ListingDesign());
            var open = new ScreenDesignInteraction { InteractionType = InteractionType.OpenWeb, InteractValue = "http://127.0.0.1/help" };
            // Builds an iconItem tile whose button has the given title and visibility formula. A
            // null formula leaves the tile always shown.
            Func<string, string, IconBoardDesignControl> tile = (text, visibility) => new IconBoardDesignControl { Type = IconBoardControlType.iconItem, IconBtn = new ScreenDesignButton { Title = new ScreenDesignTranslationText { Text = text }, Visibility = visibility } };
            var help = tile("Help", null);
            help.IconBtn.Interaction = open;
            var screen = Design<IconBoardScreen>(ScreenType.IconBoard, new IconBoardDesign
            {
                Controls = new List<IconBoardDesignControl>
                {
                    help,
                    tile("Shown", "`a` == \"a\""),
                    tile("Hidden", "`a` == \"b\""),
                    new IconBoardDesignControl { Type = IconBoardControlType.iconItem, AutoIcons = true },
                    new IconBoardDesignControl { Type = IconBoardControlType.trayItem, IconBtn = new ScreenDesignButton { Title = new ScreenDesignTranslationText { Text = "Tray" } } }
                }
            });
            var board = new Board();
            board.Init(screen.Id);

            // An AutoIcons tile stands for each of the user's screens but the board itself.
            var tiles = board.VisibleIcons(IconBoardControlType.iconItem);
            // Hidden drops out because its formula `a` == "b" is false. The AutoIcons tile becomes
            // one tile named after the orders screen, and the tray item is listed only under its
            // own control type.
            Assert.Equal(new[] { "Help", "Shown", orders.Name }, tiles.Select(board.IconText));
            Assert.Equal(new[] { "Tray" }, board.VisibleIcons(IconBoardControlType.trayItem).Select(board.IconText));

            // The tile's own interaction wins; a tile standing for a screen opens that screen; a
            // tile with neither does nothing.
            Assert.Equal(open.ToString("|"), board.ParseNextScreen(tiles[0]).ToString("|"));
            // Shown has neither an interaction nor a screen, so ParseNextScreen gives null.
            Assert.Null(board.ParseNextScreen(tiles[1]));
            var next = board.ParseNextScreen(tiles[2]);
            Assert.Equal(InteractionType.OpenScreen, next.InteractionType);
            // The opened screen is named by its ScreenKey written as a string, not by its Id.
            Assert.Equal(orders.ScreenKey, Guid.Parse(next.InteractValue));
        }
    }
}
