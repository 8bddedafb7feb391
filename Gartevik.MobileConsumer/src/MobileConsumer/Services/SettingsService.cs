/*
 * Persists the app's per-device state (sign-in flags, consumer profile, tokens, notification tags,
 * theme and update-check data) as key/value pairs in Xamarin.Forms Application.Current.Properties.
 * Each typed property reads through a GetValueOrDefault overload and writes through an
 * AddOrUpdateValue overload, and those overloads fix the generic type for the private helpers that
 * touch the dictionary and save it. SetConsumer, SetGuestUser, Login and Logout change several of
 * these values together. Login also rebuilds the notification tag list from the consumer GUID
 * before registering for push notifications, and the tag list is stored as one JSON array of GUIDs
 * under a single key.
 */
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Gartevik.Core;
using Gartevik.Core.Exceptions;
using Gartevik.Core.Extensions;
using Gartevik.Core.Helpers;
using Gartevik.Models;
using Xamarin.Essentials;
using Xamarin.Forms;

namespace Gartevik.MobileConsumer.Services
{
    public class SettingsService : ISettingsService
    {
        #region Constant Fields
        /// <summary>
        /// Each constant is the dictionary key a value is stored under; renaming a string leaves
        /// data saved under the old key unreadable by these properties, and keys must stay unique
        /// or two properties would share one slot.
        /// </summary>
        private const string IdIsLoggedIn = "id_isloggedin";
        private const string IdIsGuestUser = "id_isguestuser";
        private const string IdUserAccountGUID = "id_useraccountguid";
        private const string IdIdentifier = "id_identifier";
        private const string IdPassword = "id_password";
        private const string IdTenantID = "id_tenantid";
        private const string IdDomainName = "id_domainname";
        private const string IdServerName = "id_servername";
        private const string IdDatabaseName = "id_databasename";
        private const string IdServerUserName = "id_serverusername";
        private const string IdServerPassword = "id_serverpassword";
        private const string IdGlobalNotificationChannel = "id_GlobalNotificationChannel";

        private const string IdFacebookId = "id_facebookid";
        private const string IdGoogleId = "id_googleid";
        private const string IdAppleId = "id_appleid";
        private const string IdName = "id_name";
        private const string IdEmail = "id_email";
        private const string IdMobile = "id_mobile";
        /// <summary>
        /// ConsumerID is stored under this key, and ConsumerGUID under IdUserGUID below.
        /// </summary>
        private const string IdUserID = "id_userid";
        private const string IdApiConnectionString = "id_apiconnectionString";
        private const string IdWebBackOfficeConnectionString = "id_webbackofficeconnectionstring";
        private const string IdUserGUID = "id_userguid";
        private const string IdConsumerSessionGUID = "id_loyaltymembersessionguid";
        private const string IdLicenceID = "id_licenceid";

        private const string IdDepartmentID = "id_departmentid";
        private const string IdCompanyName = "id_companyname";
        private const string IdAccessToken = "id_accesstoken";
        private const string IdRefreshToken = "id_refreshtoken";
        private const string IdTokenExpiryDateTime = "id_tokenexpirydatetime";
        private const string IdToken = "id_token";
        private const string IdUseMocks = "use_mocks";
        private const string IdAllowGpsLocation = "allow_gps_location";
        private const string IdIsWatcherListeningOnSleep = "id_iswatcherlisteningonsleep";
        private const string IdAzureNotificationToken = "id_AzureNotificationToken";
        private const string IdAzureNotificationTags = "id_AzureNotificationTags";
        private const string IdNotificationTypeID = "id_NotificationTypeID";
        private const string IdSelectedThemeName = "id_SelectedThemeName";
        private const string IdLastUpdateCheck = "id_LastUpdateCheck";
        private const string IdLastUpdateCheckBuild = "id_LastUpdateCheckBuild";
        private const string IdLastUpdateCheckUpdateRequired = "id_LastUpdateCheckUpdateRequired";
        private const string IdIsPro = "idIsPro";
        private const string IdPro_CurrentTenantOutletID = "idPro_CurrentTenantOutletID";
        private const string IdPro_CurrentTenantOutletIsPrivate = "idPro_CurrentTenantOutletIsPrivate";

        /// <summary>
        /// Fallbacks returned when nothing is stored; AllowGpsLocationDefault has no initializer
        /// and nothing here assigns it, so GPS permission reads as false until set.
        /// </summary>
        readonly string AccessTokenDefault = string.Empty;
        readonly string IdTokenDefault = string.Empty;
        readonly bool AllowGpsLocationDefault;

        #endregion

        #region AppSettings
        /// <summary>
        /// Every setter discards the Task from AddOrUpdateValue, so the save runs without being
        /// awaited; for a non-null value the dictionary entry is written before the first await, so
        /// a read straight after the set already sees it. Every getter returns the stated default
        /// when the key is missing or holds null.
        /// </summary>
        public bool IsLoggedIn
        {
            get => GetValueOrDefault(IdIsLoggedIn, false);
            set => AddOrUpdateValue(IdIsLoggedIn, value);
        }
        public bool IsGuestUser
        {
            get => GetValueOrDefault(IdIsGuestUser, false);
            set => AddOrUpdateValue(IdIsGuestUser, value);
        }
        public string Identifier
        {
            get => GetValueOrDefault(IdIdentifier, string.Empty);
            set => AddOrUpdateValue(IdIdentifier, value);
        }
        public string Password
        {
            get => GetValueOrDefault(IdPassword, string.Empty);
            set => AddOrUpdateValue(IdPassword, value);
        }
        public string FacebookId
        {
            get => GetValueOrDefault(IdFacebookId, string.Empty);
            set => AddOrUpdateValue(IdFacebookId, value);
        }
        public string GoogleId
        {
            get => GetValueOrDefault(IdGoogleId, string.Empty);
            set => AddOrUpdateValue(IdGoogleId, value);
        }
        public string AppleId
        {
            get => GetValueOrDefault(IdAppleId, string.Empty);
            set => AddOrUpdateValue(IdAppleId, value);
        }
        public string Name
        {
            get => GetValueOrDefault(IdName, string.Empty);
            set => AddOrUpdateValue(IdName, value);
        }
        public string Email
        {
            get => GetValueOrDefault(IdEmail, string.Empty);
            set => AddOrUpdateValue(IdEmail, value);
        }
        public string Mobile
        {
            get => GetValueOrDefault(IdMobile, string.Empty);
            set => AddOrUpdateValue(IdMobile, value);
        }
        public int ConsumerID
        {
            get => GetValueOrDefault(IdUserID, 0);
            set => AddOrUpdateValue(IdUserID, value);
        }
        public string ConsumerGUID
        {
            get => GetValueOrDefault(IdUserGUID, string.Empty);
            set => AddOrUpdateValue(IdUserGUID, value);
        }
        public string ConsumerSessionGUID
        {
            get => GetValueOrDefault(IdConsumerSessionGUID, string.Empty);
            set => AddOrUpdateValue(IdConsumerSessionGUID, value);
        }

        /// <summary>
        /// Falls back to a fixed API base address until one is stored.
        /// </summary>
        public string ApiConnectionString
        {
            get => GetValueOrDefault(IdApiConnectionString, "https://api.example/");
            set => AddOrUpdateValue(IdApiConnectionString, value);
        }
        public string WebBackOfficeConnectionString
        {
            get => GetValueOrDefault(IdWebBackOfficeConnectionString, "");
            set => AddOrUpdateValue(IdWebBackOfficeConnectionString, value);
        }

        public string AccessToken
        {
            get => GetValueOrDefault(IdAccessToken, AccessTokenDefault);
            set => AddOrUpdateValue(IdAccessToken, value);
        }
        public string RefreshToken
        {
            get => GetValueOrDefault(IdRefreshToken, string.Empty);
            set => AddOrUpdateValue(IdRefreshToken, value);
        }
        /// <summary>
        /// A null assignment goes down the removal path in AddOrUpdateValueInternal, after which
        /// the getter returns null again.
        /// </summary>
        public DateTime? TokenExpiryDateTime
        {
            get => GetValueOrDefault(IdTokenExpiryDateTime, (DateTime?)null);
            set => AddOrUpdateValue(IdTokenExpiryDateTime, value);
        }
        public string AuthIdToken
        {
            get => GetValueOrDefault(IdToken, IdTokenDefault);
            set => AddOrUpdateValue(IdToken, value);
        }
        public bool AllowGpsLocation
        {
            get => GetValueOrDefault(IdAllowGpsLocation, AllowGpsLocationDefault);
            set => AddOrUpdateValue(IdAllowGpsLocation, value);
        }
        public bool IsWatcherListeningOnSleep
        {
            get => GetValueOrDefault(IdIsWatcherListeningOnSleep, false);
            set => AddOrUpdateValue(IdIsWatcherListeningOnSleep, value);
        }
        public string AzureNotificationToken
        {
            get => GetValueOrDefault(IdAzureNotificationToken, "");
            set => AddOrUpdateValue(IdAzureNotificationToken, value);
        }
        /// <summary>
        /// Holds a JSON array of GUIDs written by AddAzureNotificationTags, or is emptied when
        /// ClearAzureNotificationTags starts the list again.
        /// </summary>
        public string AzureNotificationTags
        {
            get => GetValueOrDefault(IdAzureNotificationTags, "");
            set => AddOrUpdateValue(IdAzureNotificationTags, value);
        }
        public int NotificationTypeID
        {
            get => GetValueOrDefault(IdNotificationTypeID, 0);
            set => AddOrUpdateValue(IdNotificationTypeID, value);
        }
        public string SelectedThemeName
        {
            get => GetValueOrDefault(IdSelectedThemeName, "");
            set => AddOrUpdateValue(IdSelectedThemeName, value);
        }
        public DateTime? LastUpdateCheck
        {
            get => GetValueOrDefault(IdLastUpdateCheck, (DateTime?)null);
            set => AddOrUpdateValue(IdLastUpdateCheck, value);
        }
        public int LastUpdateCheckBuild
        {
            get => GetValueOrDefault(IdLastUpdateCheckBuild, 0);
            set => AddOrUpdateValue(IdLastUpdateCheckBuild, value);
        }
        public bool LastUpdateCheckUpdateRequired
        {
            get => GetValueOrDefault(IdLastUpdateCheckUpdateRequired, false);
            set => AddOrUpdateValue(IdLastUpdateCheckUpdateRequired, value);
        }
        public bool IsPro
        {
            get => GetValueOrDefault(IdIsPro, false);
            set => AddOrUpdateValue(IdIsPro, value);
        }
        public int Pro_CurrentTenantOutletID
        {
            get => GetValueOrDefault(IdPro_CurrentTenantOutletID, 0);
            set => AddOrUpdateValue(IdPro_CurrentTenantOutletID, value);
        }
        public bool Pro_CurrentTenantOutletIsPrivate
        {
            get => GetValueOrDefault(IdPro_CurrentTenantOutletIsPrivate, false);
            set => AddOrUpdateValue(IdPro_CurrentTenantOutletIsPrivate, value);
        }
        #endregion

        #region Static Methods

        // double
        public Task AddOrUpdateValue(string key, double? value) => AddOrUpdateValueInternal(key, value);
        // int
        public Task AddOrUpdateValue(string key, int value) => AddOrUpdateValueInternal(key, value);
        // bool
        public Task AddOrUpdateValue(string key, bool value) => AddOrUpdateValueInternal(key, value);
        // string
        public Task AddOrUpdateValue(string key, string value) => AddOrUpdateValueInternal(key, value);
        // datetime
        public Task AddOrUpdateValue(string key, DateTime? value) => AddOrUpdateValueInternal(key, value);
        // double
        public double? GetValueOrDefault(string key, double? defaultValue) => GetValueOrDefaultInternal(key, defaultValue);
        // int
        public int GetValueOrDefault(string key, int defaultValue) => GetValueOrDefaultInternal(key, defaultValue);
        // bool
        public bool GetValueOrDefault(string key, bool defaultValue) => GetValueOrDefaultInternal(key, defaultValue);
        // string
        public string GetValueOrDefault(string key, string defaultValue) => GetValueOrDefaultInternal(key, defaultValue);
        // datetime
        public DateTime? GetValueOrDefault(string key, DateTime? defaultValue) => GetValueOrDefaultInternal(key, defaultValue);

        #endregion

        #region Public Methods
        /// <summary>
        /// Copies the consumer's fields into storage and marks the user as not a guest; a null
        /// consumer writes empty strings and ID 0, which Logout relies on to wipe the profile. Any
        /// failure is logged and rethrown.
        /// </summary>
        public void SetConsumer(Consumer consumer)
        {
            try
            {
                IsGuestUser = false;

                Identifier = (consumer?.Identifier).EmptyIfNull();
                ConsumerID = consumer?.ID ?? 0;
                // The GUID is saved in its string form so ClearAzureNotificationTags can parse it
                // back into a tag.
                ConsumerGUID = consumer != null ? consumer.GUID.ToString() : string.Empty;
                Name = (consumer?.Name).EmptyIfNull();
                Email = (consumer?.Email).EmptyIfNull();
                Mobile = (consumer?.Mobile).EmptyIfNull();
            }
            catch (Exception ex)
            {
                ExceptionHandler.LogException(ex);
                throw ex;
            }
        }
        /// <summary>
        /// Switches to guest mode by clearing ID, GUID and Password; Identifier, Name, Email and
        /// Mobile keep whatever was stored before.
        /// </summary>
        public void SetGuestUser()
        {
            try
            {
                IsGuestUser = true;
                ConsumerID = 0;
                ConsumerGUID = "";
                Password = "";
            }
            catch (Exception ex)
            {
                ExceptionHandler.LogException(ex);
                throw ex;
            }
        }
        /// <summary>
        /// Stores the session GUID, flags the user as signed in and copies the consumer, then
        /// resets the notification tags and registers. SetConsumer must run before
        /// ClearAzureNotificationTags, because the clear re-adds the tag from the ConsumerGUID just
        /// stored; a consumer with a valid GUID ends up with a tag list of exactly that one GUID.
        /// </summary>
        public void Login(ConsumerSession userSession)
        {
            try
            {
                // .Value throws when the session has no GUID, which lands in the catch and is
                // rethrown; the GUID string is kept upper-case.
                ConsumerSessionGUID = userSession.ConsumerSessionGUID.Value.ToString().ToUpper();
                IsLoggedIn = true;
                IsGuestUser = false;
                SetConsumer(userSession.Consumer);

                // The list is empty, so AddAzureNotificationTags adds nothing and the consumer
                // GUID tag from the clear is the only one registered.
                var tags = new List<Guid>();
                App.SettingsService.ClearAzureNotificationTags();
                App.SettingsService.AddAzureNotificationTags(tags.ToArray());
                AzureNotificationFunctions.RegisterAzureNotification();
            }
            catch (Exception ex)
            {
                ExceptionHandler.LogException(ex);
                throw ex;
            }

        }
        /// <summary>
        /// Clears sign-in state, the access token and the profile, then runs the view-model cleanup
        /// as the last step, after every setting has been cleared.
        /// </summary>
        public void Logout()
        {
            try
            {
                // Deregistered while still signed in: its IsLoggedIn guard skips it afterwards.
                AzureNotificationFunctions.DeregisterAzureNotification();

                ConsumerGUID = string.Empty;
                ConsumerID = 0;
                Identifier = string.Empty;
                Password = string.Empty;
                ConsumerSessionGUID = string.Empty;
                IsLoggedIn = false;
                IsGuestUser = false;
                AccessToken = string.Empty;

                // Name, Email and Mobile are cleared only through this call; it also repeats the
                // ID, GUID, Identifier and guest resets above.
                SetConsumer(null);

                ViewModels.ViewModelLocator.CleanupAll();

            }
            catch (Exception ex)
            {
                ExceptionHandler.LogException(ex);
                throw ex;
            }
        }
        /// <summary>
        /// Merges GUIDs into the stored JSON tag list. Only GUIDs not already stored are appended,
        /// in argument order; duplicates within guidTags itself are all appended, since the filter
        /// checks only the stored list. Example: stored [A], call with (A, B) gives stored [A, B].
        /// </summary>
        public void AddAzureNotificationTags(params Guid[] guidTags)
        {
            try
            {
                // A null result is replaced by an empty list on the next line; text that is not a
                // JSON GUID array throws, and the exception is logged and rethrown.
                List<Guid> existingTags = JsonConvert.DeserializeObject<List<Guid>>(AzureNotificationTags);
                if (existingTags == null)
                    existingTags = new List<Guid>();

                var newTags = guidTags.Where(x => !existingTags.Contains(x)).ToList();

                existingTags.AddRange(newTags);

                var serializedTags = JsonConvert.SerializeObject(existingTags);


                AzureNotificationTags = serializedTags;

            }
            catch (Exception ex)
            {
                ExceptionHandler.LogException(ex);
                throw ex;
            }
        }
        /// <summary>
        /// Empties the tag list and, when ConsumerGUID parses as a GUID, adds it back, so after a
        /// clear the consumer's own tag is the only entry; with no GUID or an unparsable one the
        /// list stays empty.
        /// </summary>
        public void ClearAzureNotificationTags()
        {
            try
            {
                AzureNotificationTags = string.Empty;

                Guid myConsumerGUID;

                if (!string.IsNullOrEmpty(ConsumerGUID) && (Guid.TryParse(ConsumerGUID, out myConsumerGUID)))
                {
                    AddAzureNotificationTags(myConsumerGUID);
                }
            }
            catch (Exception ex)
            {
                ExceptionHandler.LogException(ex);
                throw ex;
            }
        }

        /// <summary>
        /// Returns the stored tags as strings in Guid.ToString()'s lower-case hyphenated form, or
        /// an empty array when the stored JSON deserializes to null.
        /// </summary>
        public string[] GetAzureNotificationTags()
        {
            try
            {
                return (JsonConvert.DeserializeObject<List<Guid>>(AzureNotificationTags) ?? new List<Guid>())
                                       .Select(x => x.ToString())
                                        .ToArray();

            }
            catch (Exception ex)
            {
                ExceptionHandler.LogException(ex);
                throw ex;
            }
        }
        #endregion

        #region Private Methods

        /// <summary>
        /// Shared writer for all AddOrUpdateValue overloads. A null value first removes the key,
        /// then the entry is set and the whole Properties dictionary is saved. A failed save is
        /// only written to the console, so the returned Task still completes normally and the
        /// in-memory value stays set even if it never reached storage.
        /// </summary>
        async Task AddOrUpdateValueInternal<T>(string key, T value)
        {
            if (value == null)
            {
                await Remove(key);
            }

            Xamarin.Forms.Application.Current.Properties[key] = value;
            try
            {
                await Xamarin.Forms.Application.Current.SavePropertiesAsync();
            }
            catch (Exception ex)
            {
                Console.WriteLine("Unable to save: " + key + " Message: " + ex.Message);
            }

        } 
        /// <summary>
        /// Shared reader for all GetValueOrDefault overloads. A missing key or a stored null
        /// returns defaultValue; otherwise the object is cast to T, so a value must be read with
        /// the overload it was written with: an int stored as 5 and read through the double?
        /// overload throws InvalidCastException, because a boxed int cannot unbox to double.
        /// </summary>
        T GetValueOrDefaultInternal<T>(string key, T defaultValue = default)
        {
            object value = null;
            if (Application.Current.Properties.ContainsKey(key))
            {
                value = Application.Current.Properties[key];
            }

            return null != value ? (T)value : defaultValue;
        }

        /// <summary>
        /// Removes the key and saves only when the indexer returns a non-null entry; any exception,
        /// including one from the lookup, is written to the console and swallowed.
        /// </summary>
        async Task Remove(string key)
        {
            try
            {
                if (Xamarin.Forms.Application.Current.Properties[key] != null)
                {
                    Xamarin.Forms.Application.Current.Properties.Remove(key);
                    await Application.Current.SavePropertiesAsync();
                }
            }
            catch (Exception ex)
            {
                Console.WriteLine("Unable to remove: " + key + " Message: " + ex.Message);
            }
        }

        #endregion
    }
}
