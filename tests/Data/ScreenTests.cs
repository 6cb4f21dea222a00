/*
 * Follows a downloaded listing screen: it is stored with its layout read from the config, its
 * media file is queued for transfer, an update raises its version, and delete marks it rather than
 * removing it.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using ServiceStack;
using Synotec.Common.ServiceModel.Mobile;
using Synotec.Common.ServiceModel.Screens;
using Synotec.Mobile.Models;
using Xunit;

namespace Tests.Data
{
    [Collection("Store")]
    public class ScreenTests : StoreTest
    {
        [Fact]
        public void DownloadedScreen_KeepsItsFilesAndQueuesMedia_NewVersionOnUpdate_SoftDeleted()
        {
            var key = Guid.NewGuid();
            var data = new ScreenData
            {
                Id = Guid.NewGuid(), ScreenKey = key, ScreenType = ScreenType.Listing, Name = "Orders", VersionNo = 3, ProviderId = 7,
                ConfigJsv = "{Title:Orders}", MediaFileJsv = new List<string> { "logo.png", "FormulaParameters.jsv" }.ToJsv()
            };
            Screen.FromDownload(data, Transfer.PRIORITY_BG_LOW);
            Reopen();

            var screen = Screen.GetLatest<ListingScreen>(key);
            Assert.Equal(3, screen.VersionNo);
            // The layout comes from ConfigJsv, so "{Title:Orders}" gives the title Orders.
            Assert.Equal("Orders", screen.Layout.Title);
            Assert.Single(Screen.GetAll<Screen>(ScreenType.Listing));
            Assert.Empty(Screen.GetAll<Screen>(ScreenType.Form));
            // Of the two media names only logo.png is queued, so FormulaParameters.jsv is not
            // fetched as a screen file.
            Assert.Equal("logo.png", Path.GetFileName(Assert.Single(Transfer.Get(TransferType.ScreenFile)).FilePath));

            // Update raises VersionNo from 3 to 4.
            screen.Update();
            Assert.Equal(4, Screen.Get<Screen>(data.Id).VersionNo);

            // Delete hides the screen from GetAll, keeps its record with MarkedForDeletion set,
            // and removes its data directory.
            screen.Delete();
            Assert.Empty(Screen.GetAll<Screen>());
            Assert.True(Screen.Get<Screen>(data.Id).MarkedForDeletion);
            Assert.False(Directory.Exists(screen.DataDirectory));
        }
    }
}
