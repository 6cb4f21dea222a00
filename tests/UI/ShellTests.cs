using System;
using System.Collections.Generic;
using System.IO;
using System.Threading;
using ServiceStack.Text;
using Synotec.Common;
using Synotec.Common.ServiceModel.Mobile;
using Synotec.Common.ServiceModel.Screens;
using Synotec.Mobile;
using Synotec.Mobile.Abstraction;
using Synotec.Mobile.Models;
using Synotec.Mobile.Presenters;
using Tests.Data;
using Xunit;

namespace Tests.UI
{
    /// <summary>
    /// The shell's parts that run without WPF: a screen design's title bar buttons, the image
    /// screen's path, and the roots and version the settings screen uses.
    /// </summary>
    [Collection("Store")]
    public class ShellTests : StoreTest
    {
        class Listing : ListingPR
        {
            public void Init(params object[] p) => InitFromParameters(p);
            public void ShowNavBar() => SetNavBar();
            public void TapNavButton(int index) => NavBtnTapped(index);
        }

        readonly NavigationBase previous = AppConfig.Navigation;

        public override void Dispose()
        {
            AppConfig.Navigation = previous;
            base.Dispose();
        }

        static ScreenDesignButton Button(string text, string address)
        {
            return new ScreenDesignButton { Title = new ScreenDesignTranslationText { Text = text }, Interaction = new ScreenDesignInteraction { InteractionType = InteractionType.OpenWeb, InteractValue = address } };
        }

        [Fact]
        public void TitleBarButtonsOfTheDesign_RunTheirInteractionWhenTapped()
        {
            var nav = new RecordingNavigation();
            AppConfig.Navigation = nav;
            var layout = new ListingDesign
            {
                Controls = new List<ListingDesignControl>
                {
                    new ListingDesignControl { Type = ListingDesignControlType.titleBar, LeftBtn0 = Button("Map", "http://127.0.0.1/map"), RightBtn1 = Button("Help", "http://127.0.0.1/help") }
                }
            };
            var data = new ScreenData { Id = Guid.NewGuid(), ScreenKey = Guid.NewGuid(), ScreenType = ScreenType.Listing, Name = "Orders", VersionNo = 1, ProviderId = 7, ConfigJsv = TypeSerializer.SerializeToString(layout, layout.GetType()) };
            Screen.FromDownload(data, Transfer.PRIORITY_BG_LOW);
            var listing = new Listing();
            listing.Init(data.Id);
            listing.ShowNavBar();

            listing.TapNavButton(0);
            listing.TapNavButton(2);
            Assert.True(SpinWait.SpinUntil(() => { lock (nav.Handed) return nav.Handed.Count == 2; }, 10000));
            Assert.Contains("http://127.0.0.1/map", nav.Handed);
            Assert.Contains("http://127.0.0.1/help", nav.Handed);
        }

        [Fact]
        public void ImageScreen_TakesTheFullPathItIsGiven()
        {
            var image = Path.Combine(Folder, "photo.png");
            File.WriteAllBytes(image, new byte[] { 1 });

            Assert.True(new ImageDisplayPR { ImagePath = image }.IsImageValid);
            Assert.False(new ImageDisplayPR { ImagePath = Path.Combine(Folder, "missing.png") }.IsImageValid);
        }

        [Fact]
        public void Settings_HasAFolderForRecordings_AndTheProgramsVersion()
        {
            Directory.CreateDirectory(AppConfig.FileSystem.AppRecordingRoot);
            Assert.StartsWith(AppConfig.FileSystem.AppRoot, AppConfig.FileSystem.AppRecordingRoot);
            Assert.False(string.IsNullOrEmpty(AppConfig.AppVersion));
        }
    }
}
