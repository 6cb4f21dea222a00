/*
 * Checks the users database and settings: a user stored with encrypted fields and opened by email
 * and password, seeding of a fresh users database, providers from download and the default
 * provider, global values, and the settings file under the app root.
 */
using System.Linq;
using Synotec.Common.ServiceModel.Mobile;
using Synotec.Context.ReStore;
using Synotec.Mobile;
using Synotec.Mobile.Models;
using Login = Synotec.Mobile.Utils.Login;
using DbHelper = Synotec.Mobile.Utils.DbHelper;
using LiteDbExtensions = Synotec.Mobile.Utils.LiteDbExtensions;
using Xunit;

namespace Tests.Data
{
    [Collection("Store")]
    public class UserTests : StoreTest
    {
        [Fact]
        public void User_IsKeptEncrypted_FoundByEmailAndPassword_AndDeleted()
        {
            var user = new AppUser { Id = 11, FirstName = "Ann", EmailAddress = "ann@example.org", ProviderId = 7 };
            // Initialise with the password sets up the device id that opening the user later gives
            // back.
            user.Initialise("secret");
            user.SetPnsId("pns-1");
            user.Upsert();
            Reopen();

            // The email lookup ignores case, the stored record keeps no password, and the pns id
            // is stored in a form that differs from its plain value.
            var stored = AppUser.Get("ANN@example.org");
            Assert.Equal("Ann", stored.FirstName);
            Assert.Null(stored.Password);
            Assert.NotEqual("pns-1", stored.PnsIdSecure);

            // The right password opens the user and gives back the plain device and pns ids; a
            // wrong one returns no users.
            var opened = Assert.Single(AppUser.GetUsersInOrderOfLastSync("ann@example.org", "secret"));
            Assert.Equal(user.DeviceIdPlain, opened.DeviceIdPlain);
            Assert.Equal("pns-1", opened.PnsIdPlain);
            Assert.Empty(AppUser.GetUsersInOrderOfLastSync("ann@example.org", "wrong"));

            Assert.Equal(1, AppUser.UserCount());
            stored.Delete();
            Assert.Equal(0, AppUser.UserCount());
        }

        [Fact]
        public void FreshUsersDatabase_IsSeededOnce_WithALoginAndUserPerBuiltInProvider()
        {
            // The auth provider is set for this test only and cleared in finally, so later tests
            // start without it.
            XPlatUtils.AuthProvider = "http://127.0.0.1:1";
            try
            {
                // After the drop, the first connection to the empty users database seeds it.
                DbHelper.DropUsersDatabase();
                DbHelper.GetUsersConnection();
                Reopen();
                var logins = LiteDbExtensions.Collection<Login>(DbHelper.GetUsersConnection()).FindAll().ToList();

                // There is one login for each built-in provider id, in this order, and each seeded
                // user points to a login of its own provider.
                Assert.Equal(new[] { Provider.DRATAREN_PROVIDERID, Provider.DRATAREN_PROD_PROVIDERID }, logins.Select(l => l.ProviderId));
                Assert.Equal(2, AppUser.UserCount());
                Assert.All(AppUser.GetUsersInOrderOfLastSync(), u => Assert.Contains(logins, l => l.Id == u.LoginId && l.ProviderId == u.ProviderId));
            }
            finally
            {
                XPlatUtils.AuthProvider = "";
            }
        }

        [Fact]
        public void Provider_FromDownload_IsStoredThenUpdated_AndIsTheDefaultWhenNoneIsChosen()
        {
            // With no provider chosen, Provider.Get falls back to a stored one.
            XPlatUtils.PersistentValues.CurrentProvider = null;
            Provider.FromDownload(new ProviderData { Id = 5, Name = "Clinic", PrimaryUrl = "http://127.0.0.1:1" });
            // Downloading the same id again updates the record rather than adding one.
            Provider.FromDownload(new ProviderData { Id = 5, Name = "Clinic 2", PrimaryUrl = "http://127.0.0.1:1" });
            Reopen();

            var provider = Provider.Get();
            Assert.Equal(5, provider.Id);
            Assert.Equal("Clinic 2", provider.Name);

            provider.Delete();
            Reopen();
            // Once 5 is deleted, the default falls back to provider 7 from the base class.
            Assert.Equal(7, Provider.Get().Id);
        }

        [Fact]
        public void GlobalValues_RoundTrip_AndARemovedNameIsGone()
        {
            var values = new GlobalValues { ["a"] = "1", ["b"] = "2" };
            values.Save();
            // Saving again after Remove must delete "a" from storage as well, as the reload shows.
            values.Remove("a");
            values.Save();
            Reopen();

            var loaded = new GlobalValues();
            loaded.Load();
            Assert.Equal("2", Assert.Single(loaded).Value);
        }

        [Fact]
        public void Settings_SavedUnderTheAppRoot_ReadBack_ADamagedFileThrows()
        {
            // The settings file goes under the app root, which sits inside the test folder.
            var settings = AppConfig.Settings;
            settings.CurrentTranslation = "fr";
            settings.DemoEnabled = true;
            settings.MapSettings = new MappingSettings { TileUrl = "http://127.0.0.1/{0}/{1}/{2}" };
            settings.Save();

            // GetInstance reads the saved file again, and each of these fields comes back, nested
            // map settings included.
            var read = AppSettings.GetInstance();
            Assert.Equal("fr", read.CurrentTranslation);
            Assert.True(read.DemoEnabled);
            Assert.Equal("http://127.0.0.1/{0}/{1}/{2}", read.MapSettings.TileUrl);
            Assert.StartsWith(Folder, AppConfig.FileSystem.AppRoot);

            // A damaged file is not taken for defaults.
            System.IO.File.WriteAllText(System.IO.Path.Combine(AppConfig.FileSystem.AppRoot, ThisApp.Info.CodeName + "_settings.txt"), "{ not json");
            // GetInstance passes the JSON parse error up to the caller instead of catching it.
            Assert.Throws<Newtonsoft.Json.JsonReaderException>(() => AppSettings.GetInstance());
        }
    }
}
