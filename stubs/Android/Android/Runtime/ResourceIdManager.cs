// Stand-in for Android.Runtime.ResourceIdManager of Mono.Android: on Android it renumbers the ids of
// library resources when the app's Resource class loads. This app's ids are its own and final, so
// there is nothing to renumber.
namespace Android.Runtime
{
    public static class ResourceIdManager
    {
        public static void UpdateIdValues()
        {
        }
    }
}
