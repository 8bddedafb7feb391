/*
 * Static helpers for a Xamarin.Forms app: great-circle distance, app and device info read through
 * Xamarin.Essentials, culture-tolerant number parsing, picker sources for dates, runtime
 * permission prompts, capturing or picking media into Media objects, and launching the dialer,
 * mail and maps. The capture and pick methods first run the matching permission helper, then copy
 * the file stream into bytes with ConvertToByteArray. Two error conventions coexist: many helpers
 * log through ExceptionHandler.LogException and rethrow, while the permission, media and
 * device-action helpers pass the error to ExceptionHandler.HandleException and return null,
 * Unknown or nothing.
 */
using System;
using System.Text.RegularExpressions;
using System.IO;
using Xamarin.Essentials;
using System.Threading.Tasks;
using System.Collections.Generic;
using Gartevik.Core.Extensions;
using System.Linq;
using Gartevik.Core.Models;
using Gartevik.Core.Exceptions;
using System.Net;
using System.Net.Http;
using Gartevik.Core.Services;
using Newtonsoft.Json;
using Xamarin.Forms;
using System.Globalization;
using Plugin.Media;
using Plugin.Media.Abstractions;
using System.ComponentModel;


namespace Gartevik.Core.Helpers
{    
    public static class Functions
    {

        #region Distance Calculation

        // Function to calculate the distance of to locations, retrieves in the Unit you specify or Nautical Miles by default
        public static double Distance(double lat1, double lon1, double lat2, double lon2, CoreEnumerations.DistanceUnit unit)
        {
            // Uses the spherical law of cosines: the cosine of the central angle comes from both
            // latitudes and the longitude difference, Acos gives the angle, and it is converted
            // back to degrees.
            double theta = lon1 - lon2;
            double dist = Math.Sin(deg2rad(lat1)) * Math.Sin(deg2rad(lat2)) + Math.Cos(deg2rad(lat1)) * Math.Cos(deg2rad(lat2)) * Math.Cos(deg2rad(theta));
            dist = Math.Acos(dist);
            dist = rad2deg(dist);
            // Each arc degree is 60 nautical miles, and the factor 1.1515 turns that into statute
            // miles. Example: 1° of arc gives 60 × 1.1515 = 69.09 miles, which is about 111.19 km
            // in the Kilometer branch.
            dist = dist * 60 * 1.1515;
            if (unit == CoreEnumerations.DistanceUnit.Kilometer)
            {
                dist = dist * 1.609344;
            }
            else if (unit == CoreEnumerations.DistanceUnit.Meter)
            {
                dist = dist * 1.609344 * 1000; // Returns the distance in Meter
            }
            else
            {
                // Any unit other than Kilometer or Meter lands here, converting statute miles back
                // to nautical miles.
                dist = dist * 0.8684;
            }

            return dist;
        }

        public static string GetApplicationVersion()
        {
            // Reading AppInfo can throw outside a running app; the failure is logged and rethrown
            // to the caller.
            try
            {
                return AppInfo.VersionString;
            }
            catch (Exception e)
            {
                ExceptionHandler.LogException(e);
                throw;
            }
        }

        public static int GetApplicationBuildNumber()
        {
            try
            {
                return AppInfo.Version.Build;
            }
            catch (Exception e)
            {
                ExceptionHandler.LogException(e);
                throw;
            }
        }

        public static void OpenAppStorePage(string googleUrl, string appStoreUrl)
        {
            try
            {
                // Only Android and iOS are handled; on any other platform the method does nothing.
                var packageName = AppInfo.PackageName;
                if (Device.RuntimePlatform == "Android")
                {
                    try
                    {
                        // The store URI is built from the package name, so googleUrl is used only
                        // when this launch throws.
                        Launcher.OpenAsync("market://details?id=" + packageName);
                    }
                    catch (Exception)
                    {
                        Browser.OpenAsync(googleUrl ?? "");
                    }
                }
                else if (Device.RuntimePlatform == "iOS")
                {
                    try
                    {
                        var id = appStoreUrl.IndexOf("/id");
                        var itunesUrl = appStoreUrl.Substring(id);
                        Launcher.OpenAsync("itms-apps://itunes.apple.com/app" + itunesUrl);
                    }
                    catch (Exception)
                    {
                        Browser.OpenAsync(appStoreUrl ?? "");
                    }
                }
            }
            catch (Exception e)
            {
                ExceptionHandler.LogException(e);
                throw;
            }
        }

        private static double deg2rad(double deg)
        {
            return (deg * Math.PI / 180.0);
        }

        private static double rad2deg(double rad)
        {
            return (rad / Math.PI * 180.0);
        }



        #endregion

        #region Media

        public static byte[] ConvertToByteArray(System.IO.Stream stream)
        {
            try
            {
                using (MemoryStream ms = new MemoryStream())
                {
                    // Copies from the stream's current position to its end, so a stream that was
                    // already read yields fewer bytes.
                    stream.CopyTo(ms);
                    return ms.ToArray();
                }
            }
            catch (Exception e)
            {
                throw e;
            }
        }
        #endregion

        public static bool IsInternetAvailable(bool displayMessage = true)
        {
            try
            {
                bool isInternetAvailable = false;
                // Only NetworkAccess.Internet counts as available; every other NetworkAccess value
                // gives false.
                if (Connectivity.NetworkAccess == NetworkAccess.Internet)
                {
                    isInternetAvailable = true;
                }

                if (!isInternetAvailable && displayMessage)
                {
                    // The synchronous variant translates its texts through Translator, while the
                    // async variant reads them from AppResources and awaits the dialog.
                    CoreMessageDialog.Show(Translator.Translate("MSG_NetworkUnavailable"), Translator.Translate("MSG_NetworkUnavailable_Title"), "OK");
                }

                return isInternetAvailable;
            }
            catch (Exception e)
            {
                ExceptionHandler.LogException(e);
                throw;
            }
        }

        public static async Task<bool> IsInternetAvailableAsync(bool displayMessage = true)
        {
            try
            {
                bool isInternetAvailable = false;
                if (Connectivity.NetworkAccess == NetworkAccess.Internet)
                {
                    isInternetAvailable = true;
                }

                if (!isInternetAvailable && displayMessage)
                {
                    await CoreMessageDialog.ShowAsync(Resources.AppResources.MSG_NetworkUnavailable, Resources.AppResources.MSG_NetworkUnavailable_Title, "OK");
                }

                return isInternetAvailable;
            }
            catch (Exception e)
            {
                ExceptionHandler.LogException(e);
                throw;
            }
        }

        public static decimal ToDecimal(this string value, int? decimalPlaces = null)
        {
            try
            {
                decimal decimalValue = 0m;
                // A blank string gives zero, and a null string throws on Trim and also ends in the
                // outer catch returning zero.
                if (value.Trim() == string.Empty)
                {
                    return decimal.Zero;
                }

                try
                {
                    // Parses with the current culture first; the invariant culture is tried only
                    // when that throws, so a string valid in both is read the current-culture way.
                    // A string that fails both returns zero.
                    decimalValue = decimal.Parse(value, System.Globalization.NumberStyles.Number, System.Globalization.CultureInfo.CurrentCulture);
                }
                catch (Exception)
                {
                    decimalValue = decimal.Parse(value, System.Globalization.NumberStyles.Number, System.Globalization.CultureInfo.InvariantCulture);
                }

                if (decimalPlaces.HasValue)
                {
                    // Rounds half away from zero. Example: "2.345" with decimalPlaces 2 gives
                    // 2.35, and "-2.345" gives -2.35.
                    decimalValue = ToDecimal(decimalValue, decimalPlaces.Value);
                }

                return decimalValue;
            }
            catch
            {
                return decimal.Zero;
            }
        }

        public static decimal ToDecimal(this decimal value, int decimals)
        {
            return Math.Round(value, decimals, MidpointRounding.AwayFromZero);
        }

        public static decimal ToDecimalFloor(decimal value, decimal decimals)
        {
            decimal flooredValue = 0m;
            if (decimals > decimal.Zero)
            {
                // Scales by decimals × 10, truncates toward zero, then scales back. Example: value
                // 3.47 with decimals 1 gives 34.7 → 34 → 3.4; with decimals 2 the factor is 20, so
                // 69.4 → 69 → 3.45. Zero or negative decimals keep only the integer part.
                flooredValue = Math.Truncate(value * decimals * 10m) / (decimals * 10m);
            }
            else
            {
                flooredValue = Math.Truncate(value);
            }
            return flooredValue;
        }

        public static int ToInt(string value)
        {
            try
            {
                if (value.Trim() == string.Empty)
                {
                    return 0;
                }

                try
                {
                    // NumberStyles.Number admits group separators and a sign. Null, blank,
                    // unparseable or out-of-range input ends in the outer catch and returns 0.
                    return int.Parse(value, System.Globalization.NumberStyles.Number, System.Globalization.CultureInfo.CurrentCulture);
                }
                catch (Exception)
                {
                    return int.Parse(value, System.Globalization.NumberStyles.Number, System.Globalization.CultureInfo.InvariantCulture);
                }
            }
            catch
            {
                return 0;
            }
        }

        public static string RemoveWhiteSpaces(string value)
        {
            try
            {
                // Removes every Unicode whitespace run, including inner spaces, tabs and newlines.
                // If Replace throws, for example on null, the input is returned unchanged.
                return Regex.Replace(value, @"\s+", "");
            }
            catch
            {
                return value;
            }
        }

        #region Device Information

        public static async Task<Location> GetCurrentLocation()
        {
            try
            {
                // Medium accuracy is the level requested. A null return means the device is
                // unsupported, location is disabled or permission is missing, or the platform
                // found no fix.
                var request = new GeolocationRequest(GeolocationAccuracy.Medium);
                var location = await Geolocation.GetLocationAsync(request);

                if (location != null)
                {
                    System.Console.WriteLine($"Latitude: {location.Latitude}, Longitude: {location.Longitude}, Altitude: {location.Altitude}");
                }

                return location;
            }
            catch (FeatureNotSupportedException)
            {
                //  Handle not supported on device exception
                return null;
            }
            catch(FeatureNotEnabledException)
            {
                //  Handle not enabled on device exception
                return null;
            }
            catch (PermissionException)
            {
                //  Handle permission exception
                return null;
            }
            catch (Exception e)
            {
                ExceptionHandler.LogException(e);
                throw;
            }
        }

        public static string GetDeviceUniqueId()
        {
            try
            {
                return Plugin.DeviceInfo.CrossDeviceInfo.Current.Id;                
            }
            catch (Exception e)
            {
                ExceptionHandler.LogException(e);
                throw;
            }            
        }

        public static string GetBatteryEnergySaverStatus()
        {
            try
            {
                // Any failure, such as an unsupported platform, is reported as the text "N/A"
                // instead of an exception.
                var status = Battery.EnergySaverStatus;
                return status.ToString();
            }
            catch (Exception)
            {
                return "N/A";
            }
        }

        #endregion

        #region Analytics

        public static Dictionary<string, string> GenerateAnalyticsProperties()
        {
            var analyticsProperties = new Dictionary<string, string>();
            try
            {
                // The initializer is built before it is assigned, so if either helper throws, the
                // result is the empty dictionary with neither key.
                analyticsProperties = new Dictionary<string, string>
                    {
                        { "DeviceUniqueID", GetDeviceUniqueId() },
                        { "AssemblyVersion", GetApplicationVersion() }
                    };
            }
            catch (Exception)
            {
                //  Do nothing
            }

            return analyticsProperties;
        }

        public static void Analytics_TrackEvent(string key, Dictionary<string, string> additionalProperties = null)
        {
        }

        #endregion

        #region Date Time 

        public static List<int> GetYearsSouce(int minYear, int maxYear)
        {
            try
            {
                List<int> years = new List<int>();

                // A minYear above maxYear gives an empty list. Example: 2018 to 2020 returns 2020,
                // 2019, 2018, newest first.
                for (int i = minYear; i <= maxYear; i++)
                {
                    years.Add(i);
                }

                return years.OrderByDescending(x => x).ToList();
            }
            catch (Exception e)
            {
                ExceptionHandler.LogException(e);
                throw;
            }
        }

        public static List<Month> GetMonthsSouce()
        {
            try
            {
                CultureInfo culture = CultureInfo.CurrentCulture;
                DateTimeFormatInfo info = culture.DateTimeFormat;
                // The genitive array has 13 entries; IDs 1 to 12 map to indices 0 to 11 and the
                // thirteenth entry is never used.
                var monthsGenitiveNames = info.MonthGenitiveNames; // Russian, Czech

                var months = new List<Month>
                {
                    new Month()
                    {
                        ID = 1,
                        Description = monthsGenitiveNames[0]
                    },
                    new Month()
                    {
                        ID = 2,
                        Description = monthsGenitiveNames[1]
                    },
                    new Month()
                    {
                        ID = 3,
                        Description = monthsGenitiveNames[2]
                    },
                    new Month()
                    {
                        ID = 4,
                        Description = monthsGenitiveNames[3]
                    },
                    new Month()
                    {
                        ID = 5,
                        Description = monthsGenitiveNames[4]
                    },
                    new Month()
                    {
                        ID = 6,
                        Description = monthsGenitiveNames[5]
                    },
                    new Month()
                    {
                        ID = 7,
                        Description = monthsGenitiveNames[6]
                    },
                    new Month()
                    {
                        ID = 8,
                        Description = monthsGenitiveNames[7]
                    },
                    new Month()
                    {
                        ID = 9,
                        Description = monthsGenitiveNames[8]
                    },
                    new Month()
                    {
                        ID = 10,
                        Description = monthsGenitiveNames[9]
                    },
                    new Month()
                    {
                        ID = 11,
                        Description = monthsGenitiveNames[10]
                    },
                    new Month()
                    {
                        ID = 12,
                        Description = monthsGenitiveNames[11]
                    }

                };

                return months;
            }
            catch (Exception e)
            {
                ExceptionHandler.LogException(e);
                throw;
            }
        }

        public static List<int> GetDaysSource(int month, int? year)
        {
            try
            {
                List<int> days = new List<int>();

                if (!year.HasValue)
                {
                    // A leap year is the fallback, so February offers 29 days when no year is
                    // picked yet.
                    year = 2020;
                }

                // A month outside 1 to 12 makes DaysInMonth throw; the exception is logged and
                // rethrown.
                var nbDaysInMonth = DateTime.DaysInMonth(year.Value, month);
                for (int i = 1; i <= nbDaysInMonth; i++)
                {
                    days.Add(i);
                }

                return days;
            }
            catch (Exception e)
            {
                ExceptionHandler.LogException(e);
                throw;
            }
        }

        #endregion

        #region Permissions

        public static async Task<PermissionStatus> CheckAndRequestCameraPermission()
        {
            try
            {
                // Flow: return at once if already granted; on iOS a denial only shows an
                // explanation and returns Denied without asking again; otherwise show a rationale
                // when the platform advises one, then request.
                PermissionStatus status = await Permissions.CheckStatusAsync<Permissions.Camera>();
                if (status == PermissionStatus.Granted)
                    return status;

                if (status == PermissionStatus.Denied && DeviceInfo.Platform == DevicePlatform.iOS)
                {
                    //  iOS doesn't allow second prompt
                    await CoreMessageDialog.ShowAsync(Translator.Translate("CameraPermissionDenied"), Translator.Translate("CameraPermission"), "OK");
                    return status;
                }

                if (Permissions.ShouldShowRationale<Permissions.Camera>())
                {
                    //  Prompt the user with additional information as to why the permission is needed
                    await CoreMessageDialog.ShowAsync(Translator.Translate("CameraPermissionPrompt"), Translator.Translate("CameraPermission"), "OK");
                }

                status = await Permissions.RequestAsync<Permissions.Camera>();
                return status;
            }
            catch (Exception e)
            {
                ExceptionHandler.HandleException(e);
                // Any failure is handled and mapped to Unknown, which the media helpers treat as
                // not granted.
                return PermissionStatus.Unknown;
            }
        }

        public static async Task<PermissionStatus> CheckAndRequestStorageReadPermission()
        {
            try
            {
                // Same flow as the camera helper, applied to storage read access, which
                // PickPhotoAsync requires.
                PermissionStatus status = await Permissions.CheckStatusAsync<Permissions.StorageRead>();
                if (status == PermissionStatus.Granted)
                    return status;

                if (status == PermissionStatus.Denied && DeviceInfo.Platform == DevicePlatform.iOS)
                {
                    //  iOS doesn't allow second prompt
                    await CoreMessageDialog.ShowAsync(Translator.Translate("StorageReadPermissionDenied"), Translator.Translate("StorageReadPermission"), "OK");
                    return status;
                }

                if (Permissions.ShouldShowRationale<Permissions.StorageRead>())
                {
                    // Prompt the user with additional information as to why the permission is needed
                    await CoreMessageDialog.ShowAsync(Translator.Translate("StorageReadPermissionPrompt"), Translator.Translate("StorageReadPermission"), "OK");
                }

                status = await Permissions.RequestAsync<Permissions.StorageRead>();
                return status;
            }
            catch (Exception e)
            {
                ExceptionHandler.HandleException(e);
                return PermissionStatus.Unknown;
            }
        }


        #endregion


        #region Strings

        //  Concat with delimiter ignoring empty string    
        public static string Concat(string delimiter, params string[] args)
        {
            try
            {
                string result = string.Empty;
                // A null args array throws here and is logged and rethrown. Empty items are
                // skipped, so ", " with "a", "", "b" yields "a, b"; whitespace-only items are
                // kept.
                foreach (var item in args)
                {
                    if (item.EmptyIfNull().Length > 0)
                    {
                        if (result.Length > 0)
                        {
                            result += delimiter;
                        }

                        result += item;
                    }
                }

                return result;
            }
            catch (Exception e)
            {
                ExceptionHandler.LogException(e);
                throw;
            }
        }

        #endregion


        #region Media

        public static async Task<Media> TakePhotoAsync(CameraDevice defaultCamera, bool allowCropping = false)
        {
            try
            {
                // A null result covers every outcome without a photo: no camera, capture
                // unsupported, permission not granted, user cancel, empty stream or any exception.
                if (!CrossMedia.Current.IsCameraAvailable || !CrossMedia.Current.IsTakePhotoSupported)
                {
                    return null;
                }

                var status = await CheckAndRequestCameraPermission();
                if (status != PermissionStatus.Granted)
                    return null;

                string extension = "jpg";
                // A new GUID name avoids collisions inside the shared pictures directory; the same
                // name is stored on the returned Media.
                string fileName = Guid.NewGuid().ToString() + "." + extension;

                var file = await CrossMedia.Current.TakePhotoAsync(new Plugin.Media.Abstractions.StoreCameraMediaOptions
                {
                    Directory = "Zentador Pictures",
                    Name = fileName,
                    PhotoSize = Plugin.Media.Abstractions.PhotoSize.MaxWidthHeight,
                    MaxWidthHeight = 1000,
                    AllowCropping = allowCropping,
                    DefaultCamera = defaultCamera,
                    RotateImage = false
                });

                if (file == null)
                {
                    return null;
                }

                var stream = file.GetStream();
                if (stream == null)
                {
                    return null;
                }

                // The bytes are copied out before the media file is disposed, so the Media does
                // not depend on the file afterwards.
                var media = new Media(ConvertToByteArray(stream), DateTime.Now, null, null, fileName, MediaType.Photo);
                file.Dispose();
                return media;
            }
            catch (Exception e)
            {
                ExceptionHandler.HandleException(e);
                return null;
            }
        }

        public static async Task<Media> TakeVideoAsync(CameraDevice defaultCamera, bool allowCropping = false)
        {
            try
            {
                // Requires the same camera permission as photos before recording starts.
                if (!CrossMedia.Current.IsCameraAvailable || !CrossMedia.Current.IsTakePhotoSupported)
                {
                    return null;
                }

                var status = await CheckAndRequestCameraPermission();
                if (status != PermissionStatus.Granted)
                    return null;

                string extension = "mp4";
                string fileName = Guid.NewGuid().ToString() + "." + extension;

                var file = await CrossMedia.Current.TakeVideoAsync(new Plugin.Media.Abstractions.StoreVideoOptions
                {
                    Directory = "Zentador Videos",
                    Name = fileName,
                    AllowCropping = allowCropping,
                    DefaultCamera = defaultCamera,
                    DesiredSize = 10000000,
                    CompressionQuality = 20,
                    RotateImage = false
                });

                if (file == null)
                {
                    return null;
                }

                var stream = file.GetStream();
                if (stream == null)
                {
                    return null;
                }

                var media = new Media(ConvertToByteArray(stream), DateTime.Now, null, null, fileName, MediaType.Video);
                file.Dispose();
                return media;
            }
            catch (Exception e)
            {
                ExceptionHandler.HandleException(e);
                return null;
            }
        }

        public static async Task<Media> PickPhotoAsync()
        {
            try
            {
                if (!CrossMedia.Current.IsPickPhotoSupported)
                {
                    return null;
                }

                var status = await CheckAndRequestStorageReadPermission();
                if (status != PermissionStatus.Granted)
                    return null;

                // This name has no extension, unlike the names used when capturing.
                string fileName = Guid.NewGuid().ToString();

                var file = await CrossMedia.Current.PickPhotoAsync(new Plugin.Media.Abstractions.PickMediaOptions
                {
                    PhotoSize = Plugin.Media.Abstractions.PhotoSize.MaxWidthHeight,
                    MaxWidthHeight = 1000
                });

                if (file == null)
                {
                    return null;
                }

                var stream = file.GetStream();
                if (stream == null)
                {
                    return null;
                }

                var media = new Media(ConvertToByteArray(stream), DateTime.Now, null, null, fileName, MediaType.Photo);
                file.Dispose();
                return media;
            }
            catch (Exception e)
            {
                ExceptionHandler.HandleException(e);
                return null;
            }
        }

        public static async Task<Media> PickPhotoAsync_V1()
        {
            try
            {
                string fileName = Guid.NewGuid().ToString();

                // Uses Xamarin.Essentials' MediaPicker rather than the media plugin, with no
                // storage permission request and no resizing.
                var file = await MediaPicker.PickPhotoAsync(null);

                if (file == null)
                {
                    return null;
                }

                var stream = await file.OpenReadAsync();
                if (stream == null)
                {
                    return null;
                }

                var media = new Media(ConvertToByteArray(stream), DateTime.Now, null, null, fileName, MediaType.Photo);
                return media;
            }
            catch (Exception e)
            {
                ExceptionHandler.HandleException(e);
                return null;
            }
        }

        #endregion

        #region  Device actions

        public static void PlacePhoneCall(string number)
        {
            try
            {
                // No exception escapes: a null or blank number, an unsupported dialer and any
                // other failure all go to HandleException.
                PhoneDialer.Open(number);
            }
            catch(ArgumentNullException anEx)
            {
                ExceptionHandler.HandleException(anEx);
                // Number was null or white space
            }
            catch (FeatureNotSupportedException fnsEx)
            {
                ExceptionHandler.HandleException(fnsEx);
                // Phone Dialer is not supported on this device.
            }
            catch (Exception ex)
            {
                ExceptionHandler.HandleException(ex);
                // Other error has occurred.
            }
        }

        public static async Task SendEmail(string subject, string body, List<string> recipients)
        {
            try
            {
                var message = new EmailMessage
                {
                    Subject = subject,
                    Body = body,
                    To = recipients,
                };

                // Opens the platform composer with the message filled in; failures go to
                // HandleException and are not passed on to the caller.
                await Email.ComposeAsync(message);
            }
            catch (FeatureNotSupportedException fbsEx)
            {
                ExceptionHandler.HandleException(fbsEx);
                // Email is not supported on this device
            }
            catch (Exception ex)
            {
                ExceptionHandler.HandleException(ex);
                // Some other exception occurred
            }
        }

        public static async Task OpenMapAsync(double latitude, double longitude)
        {
            try
            {
                // Unlike the other device actions, a failure here is logged and rethrown to the
                // caller.
                await Map.OpenAsync(new Location(latitude, longitude));
            }
            catch (Exception e)
            {
                ExceptionHandler.LogException(e);
                throw;
            }
        }

        #endregion
    }
}
