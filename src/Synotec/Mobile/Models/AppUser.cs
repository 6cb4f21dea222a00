/*
 * AppUser is one user of the app as kept in the LiteDB users collection that
 * DbHelper.GetUsersConnection opens. Each sensitive value (file key, device id, push registration
 * id, external id) has two forms: an encrypted string that is stored, and a plain copy that
 * carries [SQLite.Ignore, BsonIgnore] and so lives only in memory. A CryptoHelper built from the
 * current Password works both ways: Initialise and ApplyNewPassword set the password and then
 * encrypt the plain copies, while TryDecrypt fills the plain copies from a candidate password's
 * crypto. Config, meta data and groups are stored as JSV text and parsed when first read. Sign-in
 * responses are copied in with FromLoginTx or FromUserTx, and the user is saved with Upsert.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Synotec.Common;
using Synotec.Common.ServiceModel.Mobile;
using Synotec.Mobile.Utils;
using LiteDB;
using ServiceStack;
using ServiceStack.Text;

namespace Synotec.Mobile.Models
{
    public class AppUser : ModelBase
    {
        private int _id;
        private string _firstName;
        private string _lastName;
        private string _emailAddress;
        /// <summary>
        /// Backing text for Config; the ConfigJsv setter clears _config so the next read of Config
        /// parses the new text.
        /// </summary>
        private string _configJsv;
        private AppUserConfig _config;
        private DateTime _creationDate;
        /// <summary>
        /// The fields ending in Secure, and _fileKey, hold ciphertext made by Encrypt or the Set
        /// methods; the matching Plain fields further down hold the decrypted values.
        /// </summary>
        private string _deviceIdSecure;
        private string _pnsIdSecure;
        private string _fileKey;
        private string _userExternalIdSecure;
        private int _fontSizePref;
        private Guid _startScreenKey;
        private DateTime _lastContentCheck;
        private DateTime _lastTaskCheck;
        private DateTime _lastNoticeCheck;
        private List<PushMessageDto> _noticeLog;
        private DateTime _lastPasswordChange;
        private bool _rememberAnswers;
        private bool _requiresWebLogin;
        private int _logLevel;
        private string _lastDumpRequest;
        private string _metaDataJsv;
        private string _userGroupsJsv;
        private bool _isDemoUser;
        private string _screenIdsJsv;
        private string _docIdsJsv;
        private LoginAuthMethod _authMethod;
        private int _providerId;
        private string _providerName;
        /// <summary>
        /// Never stored, yet every encryption reads it through Crypto(), so it must be set before
        /// any Set method or Encrypt runs.
        /// </summary>
        private string _password;
        private string _confirmPassword;
        private string _fileKeyPlain;
        private Guid _deviceIdPlain;
        private string _pnsIdPlain;
        private string _userExternalIdPlain;
        private DateTime _lastPnsCheck;
        private List<KeyValue> _metaData;
        private List<KeyValue> _userGroups;
        private List<Guid> _screenIds;
        private List<Guid> _docIds;
        private string _userIdSecure;
        private bool? _showScrollbars;

        public AppUser()
        {
            // Guid.Empty is already the default for a Guid, so this only makes the starting value
            // explicit.
            StartScreenKey = Guid.Empty;
        }

        #region Properties

        /// <summary>
        /// LiteDB document key; Delete and Upsert find the stored user by it, and FromLoginTx sets
        /// it to the user id the service sent.
        /// </summary>
        [BsonId]
        public int Id
        {
            get { return _id; }
            set { _id = value; }
        }

        public string FirstName
        {
            get { return _firstName; }
            set { _firstName = value; }
        }

        public string LastName
        {
            get { return _lastName; }
            set { _lastName = value; }
        }

        public string EmailAddress
        {
            get { return _emailAddress; }
            set { _emailAddress = value; }
        }

        public string ConfigJsv
        {
            get { return _configJsv; }
            set
            {
                _configJsv = value;
                _config = null;
            }
        }

        [SQLite.Ignore, BsonIgnore]
        public AppUserConfig Config
        {
            get
            {
                // Parsed only while nothing is cached.
                if (_config == null)
                {
                    if (_configJsv != null)
                    {
                        // Null JSV gives a new default AppUserConfig, cached but not written back
                        // to ConfigJsv. If the text does not parse, an error is raised and null
                        // returned; _config stays null, so every later read parses again and
                        // raises again.
                        _config = _configJsv.FromJsv<AppUserConfig>();
                        if (_config == null)
                        {
                            RaiseOnError("ErrApp: Could not load user configuration.");
                            return null;
                        }
                    }
                    else
                    {
                        _config = new AppUserConfig();
                    }
                }
                return _config;
            }
        }

        public DateTime CreationDate
        {
            get { return _creationDate; }
            set { _creationDate = value; }
        }

        public string DeviceIdSecure { get { return _deviceIdSecure; } set { _deviceIdSecure = value; } }

        public string PnsIdSecure { get { return _pnsIdSecure; } set { _pnsIdSecure = value; } }

        public string FileKey { get { return _fileKey; } set { _fileKey = value; } }

        public string UserExternalIdSecure { get { return _userExternalIdSecure; } set { _userExternalIdSecure = value; } }

        public int FontSizePref { get { return _fontSizePref; } set { _fontSizePref = value; } }

        public Guid StartScreenKey { get { return _startScreenKey; } set { _startScreenKey = value; } }

        public DateTime LastContentCheck { get { return _lastContentCheck; } set { _lastContentCheck = value; } }

        public DateTime LastTaskCheck { get { return _lastTaskCheck; } set { _lastTaskCheck = value; } }

        public DateTime LastNoticeCheck { get { return _lastNoticeCheck; } set { _lastNoticeCheck = value; } }

        public List<PushMessageDto> NoticeLog { get { return _noticeLog; } set { _noticeLog = value; } }

        public DateTime LastPasswordChange { get { return _lastPasswordChange; } set { _lastPasswordChange = value; } }

        public bool RememberAnswers { get { return _rememberAnswers; } set { _rememberAnswers = value; } }
        public bool RequiresWebLogin { get { return _requiresWebLogin; } set { _requiresWebLogin = value; } }

        public int LogLevel { get { return _logLevel; } set { _logLevel = value; } }

        public string LastDumpRequest { get { return _lastDumpRequest; } set { _lastDumpRequest = value; } }

        public string MetaDataJsv { get { return _metaDataJsv; } set { _metaDataJsv = value; } }

        public string UserGroupsJsv { get { return _userGroupsJsv; } set { _userGroupsJsv = value; } }

        public bool IsDemoUser { get { return _isDemoUser; } set { _isDemoUser = value; } }

        public string ScreenIdsJsv { get { return _screenIdsJsv; } set { _screenIdsJsv = value; } }

        public string DocIdsJsv { get { return _docIdsJsv; } set { _docIdsJsv = value; } }

        public LoginAuthMethod AuthMethod { get { return _authMethod; } set { _authMethod = value; } }

        public int ProviderId { get { return _providerId; } set { _providerId = value; } }

        public string ProviderName { get { return _providerName; } set { _providerName = value; } }

        /// <summary>
        /// The properties from here to UserIds are ignored by both SQLite and LiteDB, so they hold
        /// in-memory state only.
        /// </summary>
        [SQLite.Ignore, BsonIgnore]
        public string Password
        {
            get { return _password; }
            set { _password = value; }
        }

        [SQLite.Ignore, BsonIgnore]
        public string ConfirmPassword
        {
            get { return _confirmPassword; }
            set { _confirmPassword = value; }
        }

        [SQLite.Ignore, BsonIgnore]
        public string FileKeyPlain
        {
            get { return _fileKeyPlain; }
            set { _fileKeyPlain = value; }
        }

        /// <summary>
        /// Guid.Empty means no device id: TryDecrypt sets it when the decrypted text is empty, and
        /// Initialise replaces it with a new Guid.
        /// </summary>
        [SQLite.Ignore, BsonIgnore]
        public Guid DeviceIdPlain
        {
            get { return _deviceIdPlain; }
            set { _deviceIdPlain = value; }
        }

        [SQLite.Ignore, BsonIgnore]
        public string PnsIdPlain
        {
            get { return _pnsIdPlain; }
            set { _pnsIdPlain = value; }
        }

        [SQLite.Ignore, BsonIgnore]
        public string UserExternalIdPlain
        {
            get { return _userExternalIdPlain; }
            set { _userExternalIdPlain = value; }
        }

        [SQLite.Ignore, BsonIgnore]
        public DateTime LastPnsCheck
        {
            get { return _lastPnsCheck; }
            set { _lastPnsCheck = value; }
        }

        [SQLite.Ignore, BsonIgnore]
        public List<KeyValue> MetaData
        {
            get
            {
                // Null or empty MetaDataJsv gives null. Once parsed, the list stays cached; the
                // MetaDataJsv setter does not clear it.
                if (_metaData == null && !string.IsNullOrEmpty(MetaDataJsv))
                {
                    _metaData = MetaDataJsv.FromJsv<List<KeyValue>>();
                }
                return _metaData;
            }
        }

        [SQLite.Ignore, BsonIgnore]
        public List<KeyValue> UserGroups
        {
            get
            {
                // Same lazy parse as MetaData, over UserGroupsJsv.
                if (_userGroups == null && !string.IsNullOrEmpty(UserGroupsJsv))
                {
                    _userGroups = UserGroupsJsv.FromJsv<List<KeyValue>>();
                }
                return _userGroups;
            }
        }

        [SQLite.Ignore, BsonIgnore]
        public List<Guid> ScreenIds { get { return _screenIds; } set { _screenIds = value; } }

        [SQLite.Ignore, BsonIgnore]
        public List<Guid> DocIds { get { return _docIds; } set { _docIds = value; } }

        /// <summary>
        /// Ignored only by LiteDB, so it is not kept in the users collection.
        /// </summary>
        [BsonIgnore]
        public string UserIdSecure { get { return _userIdSecure; } set { _userIdSecure = value; } }

        public string HashedAPIKey { get; set; }

        public int LoginId { get; set; }

        public AppUserRole Role { get; set; }

        public bool RoleLocked { get; set; }

        public AppUserRole MaxRole { get; set; }

        public bool? ShowScrollbars { get { return _showScrollbars; } set { _showScrollbars = value; } }

        /// <summary>
        /// The service the user signed in to, until when its access key is valid, and the PIN the
        /// user signs in with instead of the password (hashed).
        /// </summary>
        public string InstanceUrl { get; set; }

        public DateTime ValidTo { get; set; }

        public bool PinLogin { get; set; }

        public string PinHash { get; set; }

        /// <summary>
        /// The user's group, area of work and job title as the service sends them (groups, meta
        /// data), whether the password has expired (meta data "PwdExpired"), and the hashes the
        /// settings screen keeps of the password and email.
        /// </summary>
        [SQLite.Ignore, BsonIgnore]
        public string Group => UserGroups?.FirstOrDefault()?.Val;

        /// <summary>
        /// First entry with the exact key; null when there is no meta data or no such key.
        /// </summary>
        [SQLite.Ignore, BsonIgnore]
        public string AreaOfWork => MetaData?.FirstOrDefault(k => k.Key == "AreaOfWork")?.Val;

        [SQLite.Ignore, BsonIgnore]
        public string JobTitle => MetaData?.FirstOrDefault(k => k.Key == "JobTitle")?.Val;

        /// <summary>
        /// True only for the exact text "true"; "True", a missing key or missing meta data all give
        /// false.
        /// </summary>
        [SQLite.Ignore, BsonIgnore]
        public bool PwdExpired => MetaData?.FirstOrDefault(k => k.Key == "PwdExpired")?.Val == "true";

        [SQLite.Ignore, BsonIgnore]
        public string Email => EmailAddress;

        [SQLite.Ignore, BsonIgnore]
        public string Username => EmailAddress;

        /// <summary>
        /// Trim drops the joining space when one part is empty: FirstName "Ann" with LastName null
        /// gives "Ann " and then "Ann"; both null give an empty string.
        /// </summary>
        [SQLite.Ignore, BsonIgnore]
        public string Name => $"{FirstName} {LastName}".Trim();

        public string PasswordHash { get; set; }

        public string EmailHash { get; set; }

        #endregion

        #region Public Methods

        public bool ValidateEmail()
        {
            return true;
        }

        public bool Validate(bool validateAll)
        {
            return true;
        }

        public void Delete()
        {
            // Removes the stored document with this Id; the object in memory keeps its values.
            DbHelper.GetUsersConnection().Collection<AppUser>().Delete(Id);
        }

        /// <summary>
        /// Encrypts the file key and the ids again under the new password.
        /// </summary>
        public void ApplyNewPassword(string newPassword)
        {
            // Encrypt works from the plain copies, so they must already be filled (for example by
            // TryDecrypt under the old password); a null plain value leaves its ciphertext null.
            // Nothing is saved until Upsert is called.
            Password = newPassword;
            ConfirmPassword = newPassword;
            LastPasswordChange = DateTime.Now;
            Encrypt();
        }

        public void SetPnsId(string registrationId)
        {
            PnsIdPlain = registrationId;
            // Encrypted under whatever Password holds now.
            PnsIdSecure = Crypto().EncryptString(registrationId);
        }

        public void SetUserExternalId(string externalId)
        {
            UserExternalIdPlain = externalId;
            UserExternalIdSecure = Crypto().EncryptString(externalId);
        }

        private CryptoHelper Crypto()
        {
            // A new helper per call, so each encryption follows the password current at that
            // moment.
            return new CryptoHelper(Password);
        }

        private void Encrypt()
        {
            var crypto = Crypto();
            // Null plain values stay null rather than reaching EncryptString.
            Func<string, string> encrypt = plain => plain == null ? null : crypto.EncryptString(plain);
            FileKey = encrypt(FileKeyPlain);
            // DeviceIdPlain is a Guid, so its text is never null and a device id is always
            // written.
            DeviceIdSecure = encrypt(DeviceIdPlain.ToString());
            PnsIdSecure = encrypt(PnsIdPlain);
            UserExternalIdSecure = encrypt(UserExternalIdPlain);
        }

        #endregion

        #region Static Methods

        /// <summary>
        /// The stored users, the one synced last first. An email or provider narrows the list; with
        /// a password, only the users it opens are kept, decrypted.
        /// </summary>
        public static List<AppUser> GetUsersInOrderOfLastSync(string email = null, string password = null, int providerId = 0)
        {
            // Loads every stored user and filters in memory: the email matches ignoring case, and
            // providerId 0 matches any provider. Sorting by LastContentCheck, newest first, puts
            // the user synced last at the front.
            var users = DbHelper.GetUsersConnection().Collection<AppUser>().FindAll()
                .Where(u => (email == null || string.Equals(u.EmailAddress, email, StringComparison.OrdinalIgnoreCase)) && (providerId == 0 || u.ProviderId == providerId))
                .OrderByDescending(u => u.LastContentCheck).ToList();
            if (password != null)
                users = users.Where(u => u.TryDecrypt(new CryptoHelper(password))).ToList();
            return users;
        }

        /// <summary>
        /// False when the crypto cannot open this user's file key and ids.
        /// </summary>
        public bool TryDecrypt(CryptoHelper crypto)
        {
            // Any exception from decrypting or from Guid.Parse gives false; plain fields set
            // before the failing step keep their new values.
            try
            {
                FileKeyPlain = crypto.DecryptString(FileKey);
                var deviceId = crypto.DecryptString(DeviceIdSecure);
                // Empty decrypted text means no device id was stored and becomes Guid.Empty.
                DeviceIdPlain = string.IsNullOrEmpty(deviceId) ? Guid.Empty : Guid.Parse(deviceId);
                PnsIdPlain = crypto.DecryptString(PnsIdSecure);
                UserExternalIdPlain = crypto.DecryptString(UserExternalIdSecure);
                return true;
            }
            catch (Exception)
            {
                return false;
            }
        }

        public static AppUser Get(string email)
        {
            // No password is passed, so the user comes back with its plain fields unset. With a
            // null email this is the user synced last of all stored users.
            return GetUsersInOrderOfLastSync(email).FirstOrDefault();
        }

        public static int UserCount()
        {
            // Counts every stored user, whatever its provider.
            return DbHelper.GetUsersConnection().Collection<AppUser>().Count();
        }

        public void FromLoginTx(LoginTxResponse resp)
        {
            var tx = resp.User;
            Id = tx.UserId;
            FirstName = tx.FirstName;
            LastName = tx.LastName;
            EmailAddress = tx.Email;
            LastPasswordChange = tx.LastPasswordChange;
            // Going through the setter also clears the cached Config.
            ConfigJsv = tx.ConfigJsv;
            MetaDataJsv = tx.MetaDataJsv;
            IsDemoUser = tx.IsDemo;
            // Without a provider in the response, the stored provider id and name stay as they
            // were.
            if (resp.Provider != null)
            {
                ProviderId = resp.Provider.Id;
                ProviderName = resp.Provider.Name;
            }
            // Only a non-empty external id is taken; it is encrypted under the current Password,
            // so the password should be set before this call.
            if (!string.IsNullOrEmpty(tx.UserExternalId))
                SetUserExternalId(tx.UserExternalId);
        }

        /// <summary>
        /// Unlike FromLoginTx this leaves Id, config, demo flag and provider unchanged.
        /// </summary>
        public void FromUserTx(UserTx tx)
        {
            FirstName = tx.FirstName;
            LastName = tx.LastName;
            EmailAddress = tx.Email;
            LastPasswordChange = tx.LastPasswordChange;
            MetaDataJsv = tx.MetaDataJsv;
            if (!string.IsNullOrEmpty(tx.UserExternalId))
                SetUserExternalId(tx.UserExternalId);
        }

        /// <summary>
        /// A new user on this device: a new device id (unless it has the one its sign-in sent) and file
        /// key, kept encrypted under the password.
        /// </summary>
        public void Initialise(string password)
        {
            Password = password;
            ConfirmPassword = password;
            CreationDate = DateTime.Now;
            // A device id already set (for example one sent at sign-in) is kept; only Guid.Empty
            // gets a new one.
            DeviceIdPlain = DeviceIdPlain == Guid.Empty ? Guid.NewGuid() : DeviceIdPlain;
            // "N" formats the Guid as 32 hex digits with no hyphens.
            FileKeyPlain = Guid.NewGuid().ToString("N");
            // Push and external ids encrypt only if their plain values were set before this call;
            // otherwise their ciphertexts become null.
            Encrypt();
        }

        /// <summary>
        /// Inserts the user, or replaces the stored one with the same Id.
        /// </summary>
        public void Upsert()
        {
            // Matched on Id; the BsonIgnore members, including the password and every plain copy,
            // are not stored.
            DbHelper.GetUsersConnection().Collection<AppUser>().Upsert(this);
        }

        #endregion
    }
}
