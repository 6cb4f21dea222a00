/*
 * Each test signs in through the server object the class is given, which the constructor switches
 * on. It then checks what LoginPR keeps: the stored AppUser, the authentication key, the queued
 * first sync and, once the transfers run, the start screen. The user and tasks live in static
 * AppConfig and AppSettings, so the constructor and Dispose clear them around every test. The last
 * tests cover the checks made before any request and the task list filter.
 */
using System;
using System.Linq;
using System.Net;
using Synotec.Common;
using Synotec.Common.ServiceModel.Mobile;
using Synotec.Common.Utils;
using Synotec.Context.ReStore;
using Synotec.Mobile;
using Synotec.Mobile.Models;
using Synotec.Mobile.Presenters;
using Tests.Data;
using Xunit;

namespace Tests.LoginScreens
{
    /// <summary>
    /// Sign-in calls the sign-in presenter makes, against the stand-in server, and the tasks the
    /// task list shows.
    /// </summary>
    [Collection("Server")]
    public class LoginTests : StoreTest
    {
        const string Email = "alex@example.com";
        /// <summary>
        /// This is the password the server accepts; any other, such as wrong-pass, is refused with
        /// InvalidLogin.
        /// </summary>
        const string Password = "field-pass";

        private readonly Service.StandInServer _server;

        public LoginTests(Service.StandInServer server)
        {
            _server = server;
            server.Use();
            // Cleared so that a key left over from another class cannot be mistaken for this
            // test's sign-in.
            AppSettings.AuthenticationGUID = null;
        }

        /// <summary>
        /// The signed-in user is the program's static state: the next test class starts signed out.
        /// </summary>
        public override void Dispose()
        {
            AppConfig.SetUser(null);
            AppSettings.AuthenticationGUID = null;
            AppConfig.Tasks = null;
            base.Dispose();
        }

        private static LoginTxResponse SignIn(string password, out Exception error)
        {
            // Any exception comes back through error. The result is null when no answer arrived,
            // and carries FailReason when the server refused the sign-in.
            return Service.StandInServer.Login(Email, password, out error);
        }

        [Fact]
        public void SignIn_StoresTheUser_AndQueuesTheFirstSync()
        {
            // As the program starts: no provider chosen.
            XPlatUtils.PersistentValues.CurrentProvider = null;
            var result = SignIn(Password, out var error);
            Assert.Null(error);
            Assert.True(LoginPR.StoreUser(result, Password));
            // Queues the user content search and the user task search, which the assertions below
            // look for.
            LoginPR.QueueFirstSync(result.User.AccessKey, false);

            var stored = AppUser.GetUsersInOrderOfLastSync(Email, Password).Single();
            Assert.Equal(1, stored.Id);
            // The device the sign-in sent (its access key's) is the one the user keeps.
            Assert.Equal(result.User.DeviceId, stored.DeviceIdPlain);
            // InstanceUrl is the Url of the server the constructor switched to.
            Assert.Equal(_server.Url, stored.InstanceUrl);
            Assert.Equal(stored.Id, AppConfig.User.Id);
            var queued = DatabaseManager.Query<Transfer>("select * from Transfer").Select(t => t.TransferType).ToList();
            Assert.Contains(TransferType.UserContentSearch, queued);
            Assert.Contains(TransferType.UserTaskSearch, queued);

            // The first sync gives the user the start screen the portal opens (found by its key).
            Service.TransferTests.RunTransfers();
            // RunTransfers processes the queued sync. After ReloadProvider, the user's
            // StartScreenKey is expected to equal the given key, and that key must resolve to a
            // screen named Home.
            AppConfig.ReloadProvider();
            Assert.Equal(Guid.Parse("1a6f4c82-9d3e-4b57-a0c8-2e7b5d4f3c00"), AppConfig.User.StartScreenKey);
            Assert.Equal("Home", Screen.GetLatest<Screen>(AppConfig.User.StartScreenKey)?.Name);
        }

        [Fact]
        public void EmailCheck_TakesAnAddress_AndRefusesOtherText()
        {
            Assert.True(SharedUtils.IsValidEmail(Email));
            // Refused cases: no @ sign, a domain without a dot, a space before the @, and null.
            Assert.False(SharedUtils.IsValidEmail("alex"));
            Assert.False(SharedUtils.IsValidEmail("alex@example"));
            Assert.False(SharedUtils.IsValidEmail("alex @example.com"));
            Assert.False(SharedUtils.IsValidEmail(null));
        }

        [Fact]
        public void SignIn_Again_UpdatesTheStoredUser_WithoutANewOne()
        {
            LoginPR.StoreUser(SignIn(Password, out _), Password);
            // PIN sign-in is set and saved first, so that the second sign-in's reset of it can be
            // seen.
            AppConfig.User.PinLogin = true;
            AppConfig.User.PinHash = "pin";
            AppConfig.User.Upsert();

            var again = SignIn(Password, out _);
            LoginPR.StoreUser(again, Password);

            // A server sign-in updates the stored user: its PIN sign-in is turned off.
            var stored = Assert.Single(AppUser.GetUsersInOrderOfLastSync(Email, Password));
            Assert.False(stored.PinLogin);
            Assert.Null(stored.PinHash);
            Assert.Equal(again.User.AccessKey, AppSettings.AuthenticationGUID);
        }

        [Fact]
        public void WrongPassword_IsRefused_WithTheServicesReason()
        {
            var result = SignIn("wrong-pass", out var error);

            // ProtocolError means the server did answer, with an error status, so the result still
            // carries the FailReason.
            Assert.Equal(WebExceptionStatus.ProtocolError, Assert.IsType<WebException>(error).Status);
            Assert.Equal("InvalidLogin", result.FailReason);
        }

        [Fact]
        public void EmptyEmailOrPassword_IsRefused_BeforeAnyRequest()
        {
            // An email of whitespace only counts as missing, and null means both fields are
            // present.
            Assert.Equal("You must enter your email address", LoginPR.RequiredFieldMissing(" ", Password));
            Assert.Equal("You must enter your password", LoginPR.RequiredFieldMissing(Email, ""));
            Assert.Null(LoginPR.RequiredFieldMissing(Email, Password));
        }

        [Fact]
        public void UnreachableService_HandsBackTheFailure_WithNoAnswer()
        {
            // No service answers at this address, so the request fails without a response.
            AppConfig.Settings.ApiServiceUrl = "http://127.0.0.1:1";

            var result = SignIn(Password, out var error);

            Assert.Null(result);
            Assert.IsType<WebException>(error);
        }

        [Fact]
        public void TaskList_LeavesOutRejectedAndCompleted_GroupedByStatus()
        {
            foreach (var status in new[] { TaskStatus.InProgress, TaskStatus.Completed, TaskStatus.Sent, TaskStatus.Rejected, TaskStatus.Accepted })
                new Task { Id = Guid.NewGuid(), Name = status.ToString(), Status = status }.Create();

            // Of the five tasks, Rejected and Completed are left out. The rest come back in the
            // order Sent, Accepted, InProgress, not in the order they were created.
            Assert.Equal(new[] { TaskStatus.Sent, TaskStatus.Accepted, TaskStatus.InProgress }, TasksPR.ListedTasks().Select(t => t.Status));
        }
    }
}
