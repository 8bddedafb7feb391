/*
 * Routing effect that resolves the platform effect registered under the given name.
 */
using Xamarin.Forms;

namespace Gartevik.Core.Effects
{
    public class EntryLineColorEffect : RoutingEffect
    {
        public EntryLineColorEffect() : base("eShopOnContainers.EntryLineColorEffect")
        {
        }
    }
}
