/*
 * Lists outlets by text search and by favourites only. It then adds outlet 1 as a favourite and
 * removes it again. After each step both the favourites listing and the stored favourite row are
 * checked.
 */
using System.Linq;
using System.Threading.Tasks;
using Gartevik.Models;
using Gartevik.MobileConsumer.Services;
using Xunit;
using static Gartevik.Tests.Ui;

namespace Gartevik.Tests.Api
{
    [Collection(HeadlessPlatformCollection.Name)]
    public class OutletServiceTests : ApiTestBase, IClassFixture<ApiServerFixture>
    {
        public OutletServiceTests(ApiServerFixture fixture) : base(fixture)
        {
        }

        /// <summary>As BrowseViewModel lists and TenantOutletViewModel adds, checks and removes a favourite.</summary>
        [Fact]
        public void Outlets_are_searched_and_a_favourite_is_added_and_removed() => Run(async () =>
        {
            await SignInAsync("alice@example.com", "1234");
            var outlets = Resolve<ITenantOutletService>();
            // The favourite add and remove calls go through the concrete TenantOutletService,
            // resolved alongside the interface.
            var service = Resolve<TenantOutletService>();
            // Matches consumer 1's favourite row for outlet 1 that is not flagged as deleted.
            var favourite = "((TenantOutletID:equals:1):and:(ConsumerID:equals:1):and:(IsDeleted:equals:0))";

            Assert.Equal(new[] { 1 }, (await outlets.GetAsync(search: "harbour")).Select(o => o.ID));
            // Outlet 2 is already a favourite before the test adds one.
            Assert.Equal(new[] { 2 }, (await outlets.GetAsync(favoritesOnly: true)).Select(o => o.ID));

            Assert.NotNull(await service.AddFavoritesAsync(new ConsumerFavoriteTenantOutlet { TenantOutletID = 1 }));
            // Sorted before comparing, because the listing's order is not what is under test.
            Assert.Equal(new[] { 1, 2 }, (await outlets.GetAsync(favoritesOnly: true)).Select(o => o.ID).OrderBy(id => id));
            Assert.Single(await Resolve<IGenericService>().GetItemsLiveAsync_Search<ConsumerFavoriteTenantOutlet>(favourite));

            Assert.NotNull(await service.RemoveFavoritesAsync(new ConsumerFavoriteTenantOutlet { TenantOutletID = 1 }));
            Assert.Equal(new[] { 2 }, (await outlets.GetAsync(favoritesOnly: true)).Select(o => o.ID));
            // Empty means no unflagged row is left; a row flagged IsDeleted 1 would also satisfy
            // this.
            Assert.Empty(await Resolve<IGenericService>().GetItemsLiveAsync_Search<ConsumerFavoriteTenantOutlet>(favourite));
        });
    }
}
