// Stand-in for the Android.App.Job namespace of Mono.Android: the head project imports it and uses
// none of its types, so it only has to exist.
namespace Android.App.Job
{
    internal static class JobNamespace
    {
    }
}
