/*
 * Manages two LiteDB files through SerializedLiteDatabase handles cached in static fields: a users
 * database under AppInfo.DataFolder and an app database under XPlatUtils.ReStoreDirectory.
 * GetUsersConnection opens the users database and seeds it on first use. GetConnection returns the
 * users handle in user mode or when no provider is chosen; otherwise it opens the app database and
 * reopens it whenever the current provider changes. Both paths rename a legacy drataren2.db when
 * the new file is absent.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Security.Cryptography;
using System.Windows;
using Synotec.Common;
using Synotec.Context;
using Synotec.Context.ReStore;
using Synotec.Locale;
using Synotec.Mobile.Models;
using Synotec.Mobile.UI;
using LiteDB;

namespace Synotec.Mobile.Utils
{
	public static partial class DbHelper
	{
		public static int InstalledVersion { get; private set; }
		public static string UsersDbPath { get; private set; }
		public static string AppDbPath { get; private set; }
		private const string _liteDbFolder = "Sqlite";
		private const string _appDbFile = "drataren.db";
		private const string _userDbFile = "users.db";
		/// <summary>
		/// Null means not open. The Get methods create these lazily, and ResetConnections sets them
		/// back to null.
		/// </summary>
		private static SerializedLiteDatabase _userDbHandle;
		private static SerializedLiteDatabase _globalDbHandle;

		/// <summary>
		/// Always returns true. Renames the legacy drataren2.db only when users.db is absent, so an
		/// existing users database is never replaced.
		/// </summary>
		public static bool InitUsers()
		{
			if (_userDbHandle != null)
				return true;
			if (!Directory.Exists(Path.Combine(AppInfo.DataFolder, _liteDbFolder)))
				Directory.CreateDirectory(Path.Combine(AppInfo.DataFolder, _liteDbFolder));
			UsersDbPath = Path.Combine(AppInfo.DataFolder, _liteDbFolder, _userDbFile);
			
			var oldDatabasePath = Path.Combine(AppInfo.DataFolder, _liteDbFolder, "drataren2.db");
			if (!File.Exists(UsersDbPath) && File.Exists(oldDatabasePath))
				File.Move(oldDatabasePath, UsersDbPath);
			
			return true;
		}

		public static SerializedLiteDatabase GetUsersConnection()
		{
			if (_userDbHandle != null)
				return _userDbHandle;

			if (!InitUsers())
				return null;
			_userDbHandle = new SerializedLiteDatabase(UsersDbPath);
			// A missing __ursrevision collection marks a new file. In that case the Id mappings
			// are registered and the defaults inserted, and the marker insert below keeps this
			// block from running again.
			if (!_userDbHandle.CollectionExists("__ursrevision"))
			{
				var bsonMapper = _userDbHandle.Mapper;
				bsonMapper.Entity<AppUser>().Id(u => u.Id);

				if (XPlatUtils.AuthProvider.Length > 0)
				{
					bsonMapper.Entity<Login>().Id(l => l.Id);
					// When an auth service URL is set, each of the two built-in provider IDs gets
					// a default Login and a "(New user)" AppUser. The AppUser points to the Login
					// through el.Id, read after the Login upsert.
					foreach (var p in new[] { Provider.DRATAREN_PROVIDERID, Provider.DRATAREN_PROD_PROVIDERID })
					{
						// Default empty user
						var el = new Login() { AllowRememberMe = true, HelpLink = "http://www.help.example", PasswordHint = "••••• ••••••••", PasswordWatermark = "Password", ProviderId = p, Provider = null, ServiceURL = XPlatUtils.AuthProvider, UserIdWatermark = "User ID" };
						_userDbHandle.Upsert(el);
						var saner = new AppUser() { EmailAddress = null, HashedAPIKey = "HASHED_API_KEY_PLACEHOLDER", ProviderId = p, LoginId = el.Id, FirstName = "(New user)", Role = AppUserRole.Basic, RoleLocked = false, MaxRole = AppUserRole.Basic };
						_userDbHandle.Upsert(saner);
					}
				}
				_userDbHandle.GetCollection("__ursrevision").Insert(new BsonDocument { { "Revision", CurrentVersionId } });

			}

			InitGlobalDb();
			return _userDbHandle;

		}

		public static void DropUsersDatabase()
		{
			if (_userDbHandle != null)
			{
				// Destroyed before the delete so the file is no longer held open.
				_userDbHandle.Destroy();
				_userDbHandle = null;
			}
			if (File.Exists(UsersDbPath))
				File.Delete(UsersDbPath);
		}

		public static bool Initialise()
		{
			if (!InitUsers())
				return false;
			// Now the App database
			InitGlobalDb();
			return true;
		}

		/// <summary>
		/// In user mode, or with no provider, the users handle is returned as cached. It stays null
		/// until GetUsersConnection has run.
		/// </summary>
		public static SerializedLiteDatabase GetConnection()
		{
			// Return the connection to the users database if we only want users connection or no provider has been selected yet
			if (XPlatUtils.InUserMode || XPlatUtils.PersistentValues.CurrentProvider == null)
				return _userDbHandle;

			// If the provider has changed, then dispose the old connection and create a new one.
			if (_globalDbHandle != null && _globalDbHandle.ProviderId != XPlatUtils.PersistentValues.CurrentProvider.Id)
			{
				// A handle opened for another provider is destroyed, so the block below reopens
				// the file and recomputes AppDbPath from XPlatUtils.ReStoreDirectory.
				_globalDbHandle.Destroy();
				_globalDbHandle = null;
			}

			// If we are not connected then create a connection and initialise an existing or new database.
			if (_globalDbHandle == null)
			{
				AppDbPath = Path.Combine(XPlatUtils.ReStoreDirectory, _liteDbFolder, _appDbFile);
				Directory.CreateDirectory(Path.GetDirectoryName(AppDbPath));
				
				var oldDatabasePath = Path.Combine(XPlatUtils.ReStoreDirectory, _liteDbFolder, "drataren2.db");
				if (!File.Exists(AppDbPath) && File.Exists(oldDatabasePath))
					File.Move(oldDatabasePath, AppDbPath);
				
				_globalDbHandle = new SerializedLiteDatabase(AppDbPath);
				// ProviderId 0 is treated as a fresh file. An __installation document holding the
				// current version is created only when that collection is empty.
				if (_globalDbHandle.ProviderId == 0)
				{
					// Create the __installation record if it doesn't exist
					var installation = _globalDbHandle.Connection.GetCollection("__installation");
					if (installation.Count() == 0)
						installation.Insert(new BsonDocument { { "CurrentVersion", CurrentVersionId } });
				}

				// Stores the current provider ID, so later opens for the same provider find a
				// match and skip this write.
				if (((BsonValue)_globalDbHandle.ProviderId).AsInt32 != XPlatUtils.PersistentValues.CurrentProvider.Id)
				{
					_globalDbHandle.UpsertSingle("__installation", new { ProviderId = XPlatUtils.PersistentValues.CurrentProvider.Id });
				}

				// After this update InstalledVersion equals CurrentVersionId, so later reopens in
				// the same process skip the version write.
				if (InstalledVersion != CurrentVersionId)
				{
					_globalDbHandle.UpsertSingle("__installation", new { CurrentVersion = CurrentVersionId });
					InstalledVersion = CurrentVersionId;
				}

			}

			// return the currently stored database
			return _globalDbHandle;
		}
		public static void ResetConnections()
		{
			if (_userDbHandle != null)
			{
				_userDbHandle.Destroy();
				_userDbHandle = null;
			}
			if (_globalDbHandle != null)
			{
				_globalDbHandle.Destroy();
				_globalDbHandle = null;
			}
		}

		public static void DropDatabase()
		{
			ResetConnections();
			// If the app database was never opened, AppDbPath is null and File.Exists returns
			// false, so nothing is deleted. The users file stays, though its handle is closed.
			if (File.Exists(AppDbPath))
				File.Delete(AppDbPath);
		}

		private static void UpdateIndexes()
		{

			var d = GetConnection();
			{
				var co = d.Mapper.Entity<RFullTag>().DbRef(t => t.Locales);
				co = d.Mapper.Entity<RFullTag>().DbRef(t => t.Media);
				
				// New indexes
				d.Connection.GetCollection(ColElement.CollectionName).EnsureIndex("Identities.FullTag", false);
				
				// Changed indexes
				d.Connection.GetCollection(ColElement.CollectionName).DropIndex("Identity");
				d.EnsureIndex<ColElement, string>(t => t.Identity, false);
				d.Connection.GetCollection(ColElement.CollectionName).EnsureIndex("Identity", false);

				d.Connection.GetCollection(ColElement.CollectionName).DropIndex("Relations");
				// The key is the distinct target identities of an element's relations, so a target
				// referenced twice is indexed once.
				d.EnsureIndex<ColElement, IEnumerable<string>>(t => t.Relations.Select(r => r.Target.Identity).Distinct(), false);
				d.Connection.GetCollection(ColElement.CollectionName).EnsureIndex("Identity", false);

				d.Connection.GetCollection(ColElement.CollectionName).DropIndex("Id");
				d.EnsureIndex<ColElement, int>(t => t.Id, false);
				d.Connection.GetCollection(ColElement.CollectionName).EnsureIndex("Id", false);
			}
		}
	}
}
