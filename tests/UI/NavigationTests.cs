/*
 * Tests how NavigationBase picks a screen for a view, an interaction, an incoming app link or the
 * app's start, using a RecordingNavigation that leaves Tasks unregistered so an unregistered view
 * can be tried. Each test reads what was shown from the recording's Shown and Handed lists, and
 * the Store collection keeps these tests from running alongside other store tests that share the
 * program's static settings.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Synotec.Common;
using Synotec.Common.ServiceModel.Screens;
using Synotec.Mobile;
using Synotec.Mobile.Abstraction;
using Synotec.Mobile.Models;
using Tests.Data;
using Xunit;

namespace Tests.UI
{
    /// <summary>
    /// Navigation's choice of screen, through NavigationBase; the subclass only records what it is
    /// asked to show.
    /// </summary>
    [Collection("Store")]
    public class NavigationTests : StoreTest
    {
        /// <summary>
        /// Tasks is left out, so it is the only view here with no registration; every other view
        /// records into Shown.
        /// </summary>
        readonly RecordingNavigation nav = new RecordingNavigation(AppView.Tasks);

        public NavigationTests()
        {
            // SystemMessages is static, so clearing it lets the ViewMissing count below count only
            // this test's warnings.
            SystemMessages.Clear();
        }

        public override void Dispose()
        {
            // Tests here set the program's user, so it is cleared before the store is disposed,
            // and the next test starts with no one signed in.
            AppConfig.SetUser(null);
            base.Dispose();
        }

        [Fact]
        public void Navigate_ShowsTheRegisteredView_AnUnregisteredOneThrowsAndWarns()
        {
            nav.Navigate(AppView.Login, new object[] { "p" });
            Assert.Equal(AppView.Login, nav.Last);
            // PrepareNavigate only resolves the mapping; it adds nothing to Shown, which is why
            // Shown holds a single entry at the end.
            Assert.Equal(AppView.Settings, nav.PrepareNavigate(AppView.Settings, null).AppView);

            // Registering WebDisplay with no type sends it to NavExternal, so it lands in Handed,
            // not Shown.
            nav.RegisterView(AppView.WebDisplay, null);
            nav.Navigate(AppView.WebDisplay, null);
            Assert.Equal("external:WebDisplay", nav.Handed.Single());

            Assert.Throws<Exception>(() => nav.Navigate(AppView.Tasks, null));
            Assert.Throws<Exception>(() => nav.PrepareNavigate(AppView.Tasks, null));
            // Two warnings, one for each failed call on Tasks: Navigate and PrepareNavigate.
            Assert.Equal(2, SystemMessages.Messages.Count(m => m == LocalizationKeys.ViewMissing.GetString()));
            Assert.Single(nav.Shown);
        }

        [Fact]
        public void RedirectOnPop_RunsOnceOnTheNextBack()
        {
            nav.Navigate(AppView.Login, null);
            nav.Navigate(AppView.Settings, null);
            nav.SetRedirectOnPop(AppView.History, new object[] { 1 });

            nav.GoBack();
            Assert.Equal(AppView.History, nav.Last);

            nav.GoBack();
            // The second back adds nothing, so Shown stays at Login, Settings and History.
            Assert.Equal(3, nav.Shown.Count);
        }

        [Fact]
        public void Interactions_OpenTheirScreenTaskOrAddress_AndReportTheContinueFlag()
        {
            var listing = Screens.DesignedScreenTests.Design<Screen>(ScreenType.Listing, new ListingDesign());
            var task = new Task { Id = Guid.NewGuid(), Name = "Visit", ProviderId = 7 };
            task.Create();
            var flags = new List<string>();

            nav.NavigateInteractionAsync(new ScreenDesignInteraction { InteractionType = InteractionType.OpenScreen, InteractValue = listing.ScreenKey.ToString() }, "Orders", flags.Add);
            Assert.Equal(AppView.Listing, nav.Last);
            Assert.Equal(listing.Id, nav.Shown.Last().Item2[0]);

            // For a task, the flag reported is its ReloadDatanames ("tasks"), not the name passed
            // in ("Task").
            nav.NavigateInteractionAsync(new ScreenDesignInteraction { InteractionType = InteractionType.OpenTask, InteractValue = task.Id.ToString(), ReloadDatanames = "tasks" }, "Task", flags.Add);
            Assert.Equal(AppView.TaskDetail, nav.Last);

            nav.NavigateInteractionAsync(new ScreenDesignInteraction { InteractionType = InteractionType.OpenWeb, InteractValue = "http://localhost/x" }, "Web", flags.Add);
            nav.NavigateInteractionAsync(new ScreenDesignInteraction { InteractionType = InteractionType.Dialer, InteractValue = "123" }, "Call", flags.Add);
            Assert.Equal(new[] { "http://localhost/x", "tel:123" }, nav.Handed);

            // unknown screen or task, or no value: nothing opens and result is not called
            nav.NavigateInteractionAsync(new ScreenDesignInteraction { InteractionType = InteractionType.OpenScreen, InteractValue = Guid.NewGuid().ToString() }, "x", flags.Add);
            nav.NavigateInteractionAsync(new ScreenDesignInteraction { InteractionType = InteractionType.OpenTask, InteractValue = Guid.NewGuid().ToString() }, "x", flags.Add);
            nav.NavigateInteractionAsync(new ScreenDesignInteraction { InteractionType = InteractionType.OpenWeb }, "x", flags.Add);

            // Only the four calls that opened something report a flag; the three failed ones add
            // none.
            Assert.Equal(new[] { "Orders", "tasks", "Web", "Call" }, flags);
            // Shown holds just Listing and TaskDetail, since web and dialer go to Handed.
            Assert.Equal(2, nav.Shown.Count);
        }

        [Fact]
        public void AppLink_TooShortUnmarkedOrUnreadable_ResetsToLaunch_AMarkedOneRoutesByItsSegments()
        {
            nav.HandleIncomingAppLink("short");
            Assert.Equal(AppView.Login, nav.Last);
            nav.HandleIncomingAppLink("synotec://app.formdesigner/not*base64");
            // The unreadable link shows Login a second time, as the short one did.
            Assert.Equal(2, nav.Shown.Count);
            Assert.Equal(AppView.Login, nav.Last);

            // The link's payload is "orders/42" as UTF-16 bytes in Base64, escaped for a URI.
            var payload = Uri.EscapeDataString(Convert.ToBase64String(Encoding.Unicode.GetBytes("orders/42")));
            nav.HandleIncomingAppLink("synotec://app.formdesigner/" + payload);

            var rule = nav.LaunchRoutingRules.First();
            Assert.Equal("orders", rule.IncomingValue);
            Assert.Equal(AppView.Mapping, nav.Last);
            // The first segment, "orders", matches the first launch routing rule, and both
            // segments are passed to the Mapping view.
            Assert.Equal(new object[] { "orders", "42" }, nav.Shown.Last().Item2);
        }

        [Fact]
        public void StartScreen_NewUserSignsIn_SignedInUserGetsHisStartScreen()
        {
            nav.OpenStartScreen(true, true, null, null);
            Assert.Equal(AppView.Login, nav.Last);

            var start = Screens.DesignedScreenTests.Design<Screen>(ScreenType.Detail, new DetailDesign());
            AppConfig.SetUser(new AppUser { Id = 3, ProviderId = 7, StartScreenKey = start.ScreenKey });
            // The user's StartScreenKey picks the Detail screen, and the screen's Id is passed as
            // the first parameter.
            nav.Start(null);
            Assert.Equal(AppView.Detail, nav.Last);
            Assert.Equal(start.Id, nav.Shown.Last().Item2[0]);

            // a stored launch value applies to one start only
            AppConfig.SetUser(new AppUser { Id = 4, ProviderId = 7 });
            AppConfig.GlobalValues[NavigationBase.LaunchAppKey] = "x";
            nav.OpenStartScreen(true, true, null, null);
            // User 4 has no start screen, so IconBoard opens, and the stored launch value is
            // removed.
            Assert.Equal(AppView.IconBoard, nav.Last);
            Assert.False(AppConfig.GlobalValues.ContainsKey(NavigationBase.LaunchAppKey));
        }
    }
}
