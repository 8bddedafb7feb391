using System;
using System.Globalization;
using System.IO;
using Gartevik.Core.Database;
using Gartevik.Core.Services;
using Xamarin.Forms;
using Xunit;

// Xamarin.Forms keeps its state in statics (Application.Current, DependencyService), so tests run
// one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Gartevik.Tests
{
    /// <summary>
    /// Starts Xamarin.Forms on the headless platform once for all tests, with the app's data folder
    /// in a fresh temporary directory and the platform services the head project would register.
    /// </summary>
    public class HeadlessPlatformFixture : IDisposable
    {
        public static string DataFolder { get; } = Path.Combine(Path.GetTempPath(), "gartevik-tests-" + Guid.NewGuid().ToString("N"));

        public HeadlessPlatformFixture()
        {
            Directory.CreateDirectory(DataFolder);
            // Environment.SpecialFolder.Personal, the app's data folder, follows HOME here.
            Environment.SetEnvironmentVariable("HOME", DataFolder);
            CultureInfo.DefaultThreadCurrentCulture = CultureInfo.DefaultThreadCurrentUICulture = new CultureInfo("en-US");
            CultureInfo.CurrentCulture = CultureInfo.CurrentUICulture = new CultureInfo("en-US");

            Forms.Init();
            AndroidDevice.HttpWatch.Start();
            DependencyService.Register<IDatabasePathService, TestDatabasePathService>();
            DependencyService.Register<ILocalizeCulture, TestLocalizeCulture>();
        }

        public void Dispose()
        {
            try
            {
                Directory.Delete(DataFolder, true);
            }
            catch (IOException)
            {
            }
        }
    }

    [CollectionDefinition(Name)]
    public class HeadlessPlatformCollection : ICollectionFixture<HeadlessPlatformFixture>
    {
        public const string Name = "Headless platform";
    }

    /// <summary>
    /// The head project's database folder (its DatabasePathService can't be built here yet).
    /// </summary>
    public class TestDatabasePathService : IDatabasePathService
    {
        public string GetDatabasePath() => HeadlessPlatformFixture.DataFolder;
    }

    /// <summary>
    /// The device language: English.
    /// </summary>
    public class TestLocalizeCulture : ILocalizeCulture
    {
        public CultureInfo GetCurrentCultureInfo() => new CultureInfo("en");

        public void SetLocale(CultureInfo ci)
        {
        }
    }
}
