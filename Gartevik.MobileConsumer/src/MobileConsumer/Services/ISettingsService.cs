/*
 * Declares the settings and session values the app reads and writes by name, together with calls
 * that set them in groups (a consumer, a guest, a login, a logout) and that manage the push
 * notification tags.
 */
using System;
using Gartevik.Models;

namespace Gartevik.MobileConsumer.Services
{
    /// <summary>
    /// The app's settings and the signed-in session, kept in Application.Current.Properties.
    /// </summary>
    public interface ISettingsService
    {
        bool IsLoggedIn { get; set; }
        bool IsGuestUser { get; set; }
        string Identifier { get; set; }
        string Password { get; set; }
        string FacebookId { get; set; }
        string GoogleId { get; set; }
        string AppleId { get; set; }
        string Name { get; set; }
        string Email { get; set; }
        string Mobile { get; set; }
        /// <summary>
        /// MobileNotificationService adds ConsumerID as consumerID to both its inbox query and its
        /// mark-all-read call.
        /// </summary>
        int ConsumerID { get; set; }
        string ConsumerGUID { get; set; }
        string ConsumerSessionGUID { get; set; }
        /// <summary>
        /// MobileNotificationService combines ApiConnectionString with its base URL to build each
        /// request URI.
        /// </summary>
        string ApiConnectionString { get; set; }
        string WebBackOfficeConnectionString { get; set; }
        string AccessToken { get; set; }
        string RefreshToken { get; set; }
        DateTime? TokenExpiryDateTime { get; set; }
        string AuthIdToken { get; set; }
        bool AllowGpsLocation { get; set; }
        bool IsWatcherListeningOnSleep { get; set; }
        string AzureNotificationToken { get; set; }
        string AzureNotificationTags { get; set; }
        int NotificationTypeID { get; set; }
        string SelectedThemeName { get; set; }
        DateTime? LastUpdateCheck { get; set; }
        int LastUpdateCheckBuild { get; set; }
        bool LastUpdateCheckUpdateRequired { get; set; }
        bool IsPro { get; set; }
        int Pro_CurrentTenantOutletID { get; set; }
        bool Pro_CurrentTenantOutletIsPrivate { get; set; }

        void SetConsumer(Consumer consumer);
        void SetGuestUser();
        void Login(ConsumerSession userSession);
        void Logout();
        /// <summary>
        /// Tags go in as GUIDs, but GetAzureNotificationTags returns strings, the type
        /// GetDeviceInstallation takes for its tags.
        /// </summary>
        void AddAzureNotificationTags(params Guid[] guidTags);
        void ClearAzureNotificationTags();
        string[] GetAzureNotificationTags();
    }
}
