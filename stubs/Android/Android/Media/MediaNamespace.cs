// Stand-in for the Android.Media namespace of Mono.Android: the head project imports it and uses
// none of its types, so it only has to exist.
namespace Android.Media
{
    internal static class MediaNamespace
    {
    }
}
