using Xamarin.Forms;
using MobileApp = Gartevik.MobileConsumer.App;

namespace Gartevik.Tests.App
{
    /// <summary>
    /// Starts the app as the head does (new App(): settings, local database, theme) when it is not
    /// the running application yet.
    /// </summary>
    internal static class TestApp
    {
        public static void Start()
        {
            if (!(Application.Current is MobileApp))
            {
                new MobileApp();
            }
        }
    }
}
