/*
 * Tests what taps on designed screens open: detail line buttons, listing rows, map pins, title-bar
 * buttons, rows opening another listing, and shared forms opened from an icon board. Results are
 * checked through the navigation `nav` of NavigationTest, which records each page shown with its
 * parameters. Visits seeds a four-row data source, VisitForm stores a form screen and writes the
 * Visit XForm as its template, and FormValue reads one answer from the form shown last. Each
 * InteractionTests instance sets a fresh TinyMessengerHub and clears it on Dispose, so update
 * messages stay within one test. SeededScreenTests runs instead against the server fixture of the
 * "Server" collection, checking downloaded seeded screens, the start icon board, and the map and
 * web displays.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using Synotec.Common;
using Synotec.Common.ServiceModel.Mobile;
using Synotec.Common.ServiceModel.Screens;
using Synotec.Mobile;
using Synotec.Mobile.Abstraction;
using Synotec.Mobile.Models;
using Synotec.Mobile.Presenters;
using Synotec.Mobile.Workers;
using Tests.UI;
using TinyMessenger;
using Xunit;

namespace Tests.Screens
{
    /// <summary>
    /// What a detail's buttons and a listing's rows open, the screens built from designs over a
    /// data source of the local store.
    /// </summary>
    [Collection("Store")]
    public class InteractionTests : NavigationTest
    {
        /// <summary>
        /// An XForm with two questions, name and age, which share their names with the first two
        /// headers of Visits. The tests expect a row's values to show up in these questions.
        /// </summary>
        private const string Visit = @"<h:html xmlns=""http://www.w3.org/2002/xforms"" xmlns:h=""http://www.w3.org/1999/xhtml"">
  <h:head><h:title>Visit</h:title>
  <model><instance><data id=""visit""><name/><age/></data></instance></model></h:head>
  <h:body><input ref=""/data/name""><label>Name</label></input><input ref=""/data/age""><label>Age</label></input></h:body>
</h:html>";

        /// <summary>
        /// xUnit builds a new instance for each test, so every test starts with its own hub.
        /// </summary>
        public InteractionTests()
        {
            AppConfig.MessengerHub = new TinyMessengerHub();
        }

        public override void Dispose()
        {
            // The hub is cleared before the base cleanup, so nothing later publishes to this
            // test's subscribers.
            AppConfig.MessengerHub = null;
            base.Dispose();
        }

        /// <summary>
        /// A data source of the store: name (the title), age (a number) and city.
        /// </summary>
        private static DataSource Visits(string name = "Visits")
        {
            // Headers: name is the row's title, age is typed Number, and city is plain. Because
            // age is a number, sorting on it gives 2, 9, 10, 40 and not the text order 10, 2, 40,
            // 9.
            var id = Guid.NewGuid();
            var headers = new List<HeaderConfig>
            {
                new HeaderConfig { Name = "name", DisplayAt = RowDisplayPosition.Title },
                new HeaderConfig { Name = "age", DataType = ItemDataType.Number },
                new HeaderConfig { Name = "city" }
            };
            // The name serves as both the external id and the name, so a design can pick the
            // source by name, as "Cities" does.
            DataSource.FromDownload(new DataSourceData { Id = id, ExternalId = name, Name = name, HeadersJsv = ServiceStackCommon.Serialize(headers), RowCount = 4 }, DateTime.Now, 1);
            var ds = DataSource.Get(id);
            // Unlike Orders, no Index is set here. The sync test still expects the stored rows to
            // read back with indexes 0 to 3.
            ds.ShardRowsToDisk(new[] { "Cid|40|Paris", "Ann|9|Paris", "Bob|10|Rome", "Dan|2|Paris" }
                .Select(r => new RowData { Data = r.Split('|').ToList() }).ToList(), ds.AllColumnIndexes);
            return DataSource.Get(id);
        }

        private static FormScreen VisitForm(ScreenType type = ScreenType.Form)
        {
            // The config names the template Visit. The type parameter lets the same form be stored
            // as a SharedForm.
            var data = new ScreenData { Id = Guid.NewGuid(), ScreenKey = Guid.NewGuid(), ScreenType = type, Name = "Visit", VersionNo = 1, ProviderId = 7, ConfigJsv = "{Design:{TemplateName:Visit}}" };
            Screen.FromDownload(data, Transfer.PRIORITY_BG_LOW);
            var form = Screen.Get<FormScreen>(data.Id);
            // Writes the XForm where the screen looks for its template, so opening the screen can
            // load a form.
            File.WriteAllText(form.GetFilePath(form.AppTemplatePath), Visit);
            return form;
        }

        /// <summary>
        /// The answer of the named question in the form shown last.
        /// </summary>
        internal static string FormValue(RecordingNavigation nav, string name)
        {
            // The first parameter of the last Form navigation is its presenter. The answer's
            // display text is returned, or null when the question has no answer.
            var form = (FormPR)nav.LastShown(AppView.Form)[0];
            return form.Controller.GetQuestionPrompt(Forms.FormFillTests.Question(form, name)).AnswerValue?.GetDisplayText();
        }

        class Map : MappingPR
        {
            /// <summary>
            /// Sets the data source and an empty MappingScreen directly, with no stored design
            /// behind the presenter.
            /// </summary>
            public Map(DataSource ds) { DataSource = ds; Model = new MappingScreen(); }
            public void TapTitleBar(ScreenDesignButton btn) => RunInteraction(btn);
        }

        private static DetailDesignControl Line(string text, int column, ScreenDesignInteraction interaction)
        {
            // Each line shows one column and carries a right button with the same text, running
            // the given interaction. Detail.Tap runs that interaction with the line's value and
            // the button's title.
            return new DetailDesignControl { Type = DetailDesignControlType.detailLine, Label = new ScreenDesignTranslationText { Text = text }, DeprecatedDSColumnBind = column,
                RightBtn0 = new ScreenDesignButton { Title = new ScreenDesignTranslationText { Text = text }, Interaction = interaction } };
        }

        [Fact]
        public void DetailButtons_OpenTheScreenInInteractScreen_AFormWithTheRowsValues_AScreenForTheRowsKey_AfterASyncTheRowStays()
        {
            // Row 2, which is tapped below, is Bob|10|Rome.
            var ds = Visits();
            var form = VisitForm();
            var other = DesignedScreenTests.Design<ListingScreen>(ScreenType.Listing, new ListingDesign());
            var detail = DesignedScreenTests.Design<DetailScreen>(ScreenType.Detail, new DetailDesign
            {
                Controls = new List<DetailDesignControl>
                {
                    Line("Visit", 0, new ScreenDesignInteraction(InteractionType.OpenScreen, 0, form.ScreenKey.ToString())),
                    Line("More", 2, new ScreenDesignInteraction(InteractionType.OpenScreen, 0, other.ScreenKey.ToString()))
                }
            });
            var shown = new DesignedScreenTests.Detail();
            shown.Init(detail.Id, ds.Rows[2], ds);
            // The detail is initialised and shown as the current page before any of its buttons
            // are tapped.
            shown.Start();
            nav.Navigate(AppView.Detail, new object[] { shown });
            var lines = shown.BuildLines();

            // The form named in InteractScreen opens a new entry with the row's values.
            shown.Tap(lines[0]);
            // The row's name and age fill the matching questions of the new entry.
            Assert.Equal("Bob", FormValue(nav, "name"));
            Assert.Equal("10", FormValue(nav, "age"));

            // Another screen opens for the row's key value.
            nav.GoBack();
            shown.Tap(lines[1]);
            // The "More" line shows column 2 (Rome), yet the listing receives "Bob". The key
            // passed is the row's title value, not the value of the tapped line.
            Assert.Equal(new object[] { other.Id, "Bob" }, nav.LastShown(AppView.Listing));

            // A sync of the data source: the detail shows its row, read again by its index.
            Assert.Equal(new[] { 0, 1, 2, 3 }, DataSource.Get(ds.Id).Rows.Select(r => r.Index));
            // Publishes the end of an update with the source freshly read. The detail reads row
            // index 2 again and still shows Bob.
            AppConfig.MessengerHub.Publish(new DSUpdateEndMessage { Source = DataSource.Get(ds.Id) });
            Assert.Equal("Bob", shown.LineValue(lines[0]));
        }

        /// <summary>
        /// The same form opens two ways: a tapped row fills it with the row's values, and the title
        /// bar is expected to open it with no values.
        /// </summary>
        [Fact]
        public void AfterARowOpenedAFormAndTheUserCameBack_ATitleBarFormOfTheListingOrMapStartsEmpty()
        {
            var ds = Visits();
            var form = VisitForm();
            var open = new ScreenDesignInteraction(InteractionType.OpenScreen, 0, form.ScreenKey.ToString());
            var titleBar = new ScreenDesignButton { Title = new ScreenDesignTranslationText { Text = "New visit" }, Interaction = open };
            var screen = DesignedScreenTests.Design<ListingScreen>(ScreenType.Listing, new ListingDesign
            {
                Controls = new List<ListingDesignControl> { new ListingDesignControl { Type = ListingDesignControlType.rowLine, DataSource = "Visits", Interaction = open } }
            });
            var listing = new DesignedScreenTests.Listing();
            listing.Init(screen.Id);
            // Without a hub the rows loaded go straight to the listing (its page is WPF, not made here).
            AppConfig.MessengerHub = null;
            // Loading runs in the background, so the test waits up to ten seconds for all four
            // rows to arrive.
            listing.Load();
            Assert.True(SpinWait.SpinUntil(() => listing.FilteredRows.Count == 4, TimeSpan.FromSeconds(10)));
            // The map's pin control runs the same interaction as the listing's rows.
            var map = new Map(ds) { PinControl = new MappingDesignControl { Interaction = open } };

            // Runs the same sequence for the listing and for the map. Each tuple holds the view,
            // the presenter, an action opening the first row, and a title-bar tap.
            foreach (var (view, shown, openRow, tapTitleBar) in new (AppView, IPagePresenter, Action, Action<ScreenDesignButton>)[]
                { (AppView.Listing, listing, () => listing.OpenRow(0), listing.TapTitleBar), (AppView.Mapping, map, () => map.OpenRow(ds.Rows[0]), map.TapTitleBar) })
            {
                nav.Navigate(view, new object[] { shown });
                openRow();
                // A non-null answer shows that the row's values filled the form.
                Assert.NotNull(FormValue(nav, "name"));

                // Back from the row's form (the shell resumes the screen shown again).
                nav.GoBack();
                shown.OnResume();
                tapTitleBar(titleBar);
                // Null means the name question has no answer, so the row's values did not carry
                // over into this form.
                Assert.Null(FormValue(nav, "name"));
            }
        }

        /// <summary>
        /// The row belongs to Visits, but the listing it opens must use the Cities source named in
        /// its own design.
        /// </summary>
        [Fact]
        public void ARowOpeningAListing_ListsThatListingsOwnDataSource_SortedByNumberValue()
        {
            var visits = Visits();
            var cities = Visits("Cities");
            var byAge = DesignedScreenTests.Design<ListingScreen>(ScreenType.Listing, new ListingDesign
            {
                Controls = new List<ListingDesignControl> { new ListingDesignControl { Type = ListingDesignControlType.rowLine, DataSource = "Cities", DSOrderBind = new RowSortOrder { Header = 1, Type = RowSortType.Asc } } }
            });

            // The static OpenScreenForRow opens the screen found by key for the given row and
            // records the navigation in nav.
            ListingPR.OpenScreenForRow(new ScreenDesignInteraction(InteractionType.OpenScreen, 0, byAge.ScreenKey.ToString()), visits.Rows[0], visits);
            var listing = new DesignedScreenTests.Listing();
            // An object[] given to a params object[] parameter is passed as the array itself, so
            // Init gets exactly the parameters the navigation recorded.
            listing.Init(nav.LastShown(AppView.Listing));
            Assert.Equal(cities.Id, listing.DataSource.Id);
            // Sorting on header 1 (age, a Number) orders the values numerically.
            Assert.Equal(new[] { "2", "9", "10", "40" }, listing.QueryRows().Select(r => r.Data[1]));
        }

        [Fact]
        public void ASharedForm_OpensAsAForm_FromTheIconBoardsTile_AndFromAListingRowWithTheRowsValues()
        {
            var visits = Visits();
            var shared = VisitForm(ScreenType.SharedForm);

            // The board's tile for it (a board of the user's screens) opens a new entry.
            var tile = Screen.GetAllAsIcons(Guid.Empty).Single(i => i.ScreenKey == shared.ScreenKey);
            // Here the completion callback is given but ignored.
            nav.NavigateInteractionAsync(new DesignedScreenTests.Board().ParseNextScreen(tile), tile.IconText, flag => { });
            Assert.Equal(shared.ScreenKey, ((FormPR)nav.LastShown(AppView.Form)[0]).Screen.ScreenKey);

            nav.GoBack();
            // Row 1 is Ann|9|Paris.
            ListingPR.OpenScreenForRow(new ScreenDesignInteraction(InteractionType.OpenScreen, 0, shared.ScreenKey.ToString()), visits.Rows[1], visits);
            Assert.Equal("Ann", FormValue(nav, "name"));
            // Each route recorded its own Form navigation, so the count is two.
            Assert.Equal(2, nav.Shown.Count(s => s.Item1 == AppView.Form));
        }
    }

    /// <summary>
    /// The stand-in server's seeded screens, and addresses looked up by its geocoding.
    /// </summary>
    [Collection("Server")]
    public class SeededScreenTests : NavigationTest
    {
        /// <summary>
        /// The collection fixture shared by every test in the "Server" collection.
        /// </summary>
        private readonly Tests.Service.StandInServer _server;

        /// <summary>
        /// Runs before every test: points the settings at the server and signs in as the seeded
        /// user.
        /// </summary>
        public SeededScreenTests(Tests.Service.StandInServer server)
        {
            _server = server;
            server.Use();
            server.SignIn();
        }

        public override void Dispose()
        {
            // Clears the geocoder that the map test installs, so later tests in the collection do
            // not use it.
            AppConfig.Geo = null;
            base.Dispose();
        }

        [Fact]
        public void SeededListing_ShowsItsColumns_ATappedRowOpensTheSeededFormWithTheRowsValues()
        {
            // Content and hosted data sources are scheduled and run first, so the seeded listing
            // and its rows exist locally. Its id matches ListScreenId in TransferTests.
            TransferScheduler.UserContentSearch(Transfer.PRIORITY_BG_HIGH);
            TransferScheduler.HostedDataSources(Transfer.PRIORITY_BG_NORMAL);
            Tests.Service.TransferTests.RunTransfers();

            var listing = new DesignedScreenTests.Listing();
            listing.Init(Guid.Parse("2c7d9e41-5b3a-4f60-8e1d-9a0b7c6d5e01"));
            listing.Load();
            // The server seeds three rows, which load in the background.
            Assert.True(SpinWait.SpinUntil(() => listing.FilteredRows.Count == 3, TimeSpan.FromSeconds(10)));
            var row = listing.FilteredRows[0];
            Assert.Equal("Pump station 3", row.Data[listing.TitleColumnIndex]);
            Assert.Equal("S1", row.Data[listing.SubLeftColumnIndex]);

            listing.OpenRow(0);
            // The seeded form takes the row's site and location. The location is only checked for
            // its leading coordinates.
            Assert.Equal("S1", InteractionTests.FormValue(nav, "site"));
            Assert.StartsWith("-33.8688 151.2093", InteractionTests.FormValue(nav, "location"));
        }

        [Fact]
        public void SeededStartScreen_IsAnIconBoard_WhoseTilesOpenSitesTheFormHistoryAndSavedEntries()
        {
            // Only user content is needed here, since the board only has to list its tiles.
            TransferScheduler.UserContentSearch(Transfer.PRIORITY_BG_HIGH);
            Tests.Service.TransferTests.RunTransfers();

            // The signed-in user's start screen is shown on the icon board.
            nav.Start(null);
            var board = new DesignedScreenTests.Board();
            board.Init(nav.LastShown(AppView.IconBoard));
            Assert.Equal(ScreenType.IconBoard, board.Model.ScreenType);
            var tiles = board.VisibleIcons(IconBoardControlType.iconItem);
            Assert.Equal(new[] { "Sites", "Site Inspection", "History", "Saved entries" }, tiles.Select(board.IconText));

            // Each tile, tapped on the board, opens its screen.
            foreach (var tile in tiles)
            {
                // The title passed is the tile's text, and the callback is ignored.
                nav.NavigateInteractionAsync(board.ParseNextScreen(tile), board.IconText(tile), flag => { });
                nav.GoBack();
            }
            // Going back adds nothing to Shown. The list is therefore the board followed by one
            // view per tile, in tile order.
            Assert.Equal(new[] { AppView.IconBoard, AppView.Listing, AppView.Form, AppView.History, AppView.SavedEntries }, nav.Shown.Select(s => s.Item1));
            Assert.Equal(Guid.Parse("2c7d9e41-5b3a-4f60-8e1d-9a0b7c6d5e01"), nav.LastShown(AppView.Listing)[0]);
            Assert.Equal("Site Inspection", ((FormPR)nav.LastShown(AppView.Form)[0]).Screen.Name);
        }

        [Fact]
        public void MapCoordsOrAddress_OpenTheMapDisplay_InAppWebOpensTheWebDisplay()
        {
            // Collects the title that each navigation's callback reports, one per interaction.
            var flags = new List<string>();
            // The value holds latitude then longitude, separated by a space.
            nav.NavigateInteractionAsync(new ScreenDesignInteraction { InteractionType = InteractionType.ShowMapCoords, InteractValue = "48.85 2.35" }, "Cid", flags.Add);
            var shown = (MapDisplayParameters)nav.LastShown(AppView.MapDisplay)[0];
            Assert.Equal("Cid", shown.ScreenTitle);
            Assert.Equal(2.35, shown.Points.Single().Longitude, 6);

            // An address is looked up by the geocoding (the stand-in's places) first.
            AppConfig.Settings.GeocodeUrl = _server.Url + "/geo";
            AppConfig.Geo = new Synotec.Win.Abstraction.Geo();
            nav.NavigateInteractionAsync(new ScreenDesignInteraction { InteractionType = InteractionType.ShowMapAddress, InteractValue = "Mill Lane" }, "Mill", flags.Add);
            // The address lookup completes later, so the test waits for its callback, which is the
            // second one.
            Assert.True(SpinWait.SpinUntil(() => flags.Count == 2, TimeSpan.FromSeconds(10)));
            // The latitude of the place the server's geocoding returns for the address.
            Assert.Equal(-36.8601, ((MapDisplayParameters)nav.LastShown(AppView.MapDisplay)[0]).Points.Single().Latitude, 4);

            nav.NavigateInteractionAsync(new ScreenDesignInteraction { InteractionType = InteractionType.OpenURLInApp, InteractValue = "http://localhost/help" }, "Help", flags.Add);
            // The web display gets the address as its only parameter, and Handed stays empty.
            Assert.Equal(new object[] { "http://localhost/help" }, nav.LastShown(AppView.WebDisplay));
            Assert.Empty(nav.Handed);
            // The callbacks reported the three titles in the order the interactions were asked.
            Assert.Equal(new[] { "Cid", "Mill", "Help" }, flags);
        }
    }
}
