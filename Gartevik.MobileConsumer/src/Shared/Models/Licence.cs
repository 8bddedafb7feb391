namespace Gartevik.Shared.Models
{
    /// <summary>
    /// The licence record of this build, read from api/Licence/{App.LicenceKey}: the consumer
    /// app's current build and store links, the legal pages and whether the mobile sign-up is
    /// open.
    /// </summary>
    public class Licence
    {
        public int ConsumerAppBuildNumber { get; set; }
        public bool UpdateAvailable { get; set; }
        public bool UpdateRequired { get; set; }
        public string AndroidConsumerAppUrl { get; set; }
        public string IosConsumerAppUrl { get; set; }
        public string UrlTermsAndConditions { get; set; }
        public string UrlPrivacyPolicy { get; set; }
        public bool IsMobileSignUpEnabled { get; set; }
        public string SignUpWebUrl { get; set; }
    }
}
