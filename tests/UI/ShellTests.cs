/*
 * Builds a listing screen whose design has a title bar with two web buttons, taps them, and checks
 * that both addresses reach the recording navigation. It also checks that the image display
 * accepts a file that exists and rejects one that was never written.
 */
using System.Collections.Generic;
using System.IO;
using System.Threading;
using Synotec.Common;
using Synotec.Common.ServiceModel.Mobile;
using Synotec.Common.ServiceModel.Screens;
using Synotec.Mobile.Models;
using Synotec.Mobile.Presenters;
using Xunit;

namespace Tests.UI
{
    /// <summary>
    /// The shell's parts that run without WPF: a screen design's title bar buttons and the image
    /// screen's path.
    /// </summary>
    [Collection("Store")]
    public class ShellTests : NavigationTest
    {
        /// <summary>
        /// Each button opens the given address on the web, so a tap should leave that address in
        /// nav.Handed.
        /// </summary>
        static ScreenDesignButton Button(string text, string address)
        {
            return new ScreenDesignButton { Title = new ScreenDesignTranslationText { Text = text }, Interaction = new ScreenDesignInteraction { InteractionType = InteractionType.OpenWeb, InteractValue = address } };
        }

        [Fact]
        public void TitleBarButtonsOfTheDesign_RunTheirInteractionWhenTapped()
        {
            var layout = new ListingDesign
            {
                Controls = new List<ListingDesignControl>
                {
                    new ListingDesignControl { Type = ListingDesignControlType.titleBar, LeftBtn0 = Button("Map", "http://127.0.0.1/map"), RightBtn1 = Button("Help", "http://127.0.0.1/help") }
                }
            };
            var listing = new Screens.DesignedScreenTests.Listing();
            // The screen is initialised from a listing design saved with this title bar layout.
            listing.Init(Screens.DesignedScreenTests.Design<ListingScreen>(ScreenType.Listing, layout).Id);
            listing.ShowNavBar();

            listing.TapNavButton(0);
            listing.TapNavButton(2);
            // The taps may finish on other threads, so the test polls for up to 10 seconds. It
            // locks Handed just as OpenWeb does when adding an address.
            Assert.True(SpinWait.SpinUntil(() => { lock (nav.Handed) return nav.Handed.Count == 2; }, 10000));
            Assert.Contains("http://127.0.0.1/map", nav.Handed);
            Assert.Contains("http://127.0.0.1/help", nav.Handed);
        }

        [Fact]
        public void ImageScreen_TakesTheFullPathItIsGiven()
        {
            var image = Path.Combine(Folder, "photo.png");
            // One byte is enough to create the file on disk.
            File.WriteAllBytes(image, new byte[] { 1 });

            Assert.True(new ImageDisplayPR { ImagePath = image }.IsImageValid);
            // The same folder with a name that was never written should be reported as not valid.
            Assert.False(new ImageDisplayPR { ImagePath = Path.Combine(Folder, "missing.png") }.IsImageValid);
        }
    }
}
