/*
 * Checks that the generic search passes its filter, page size, page number and sort order to the
 * server. It also checks that the member search matches a fragment of a name.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using Gartevik.Core.Extensions;
using Gartevik.Models;
using Gartevik.MobileConsumer.Services;
using Gartevik.Shared.Enumerations;
using Xunit;
using static Gartevik.Tests.Ui;

namespace Gartevik.Tests.Api
{
    [Collection(HeadlessPlatformCollection.Name)]
    public class GenericServiceTests : ApiTestBase, IClassFixture<ApiServerFixture>
    {
        public GenericServiceTests(ApiServerFixture fixture) : base(fixture)
        {
        }

        /// <summary>
        /// The upcoming sessions of the yoga class (item 3: events 1, 2 and 3 in one, three and
        /// eight days), two a page, in the order sent by name.
        /// </summary>
        [Theory]
        [InlineData(ApiSortOrder.ASC, 1, new[] { 1, 2 })]
        [InlineData(ApiSortOrder.DESC, 1, new[] { 3, 2 })]
        [InlineData(ApiSortOrder.DESC, 2, new[] { 1 })]
        public void A_search_sends_its_criteria_paging_and_sort_order(ApiSortOrder order, int page, int[] eventIDs) => Run(async () =>
        {
            // Only sessions of item 3 that start after now match; ToHttpParameterDateTime formats
            // the moment for the query string.
            var criteria = $"(BookingItemID:equals:3):and:(StartAt:greater_than:{DateTimeOffset.Now.ToHttpParameterDateTime()})";

            // Two per page: ascending page 1 gives 1 and 2, descending page 1 gives 3 and 2, and
            // descending page 2 holds only 1.
            var events = await Resolve<IGenericService>().GetItemsLiveAsync_Search<Event>(criteria, 2, page, "", "StartAt", order);

            Assert.Equal(eventIDs, events.Select(e => e.ID));
        });

        [Fact]
        public void A_member_search_matches_part_of_the_name() => Run(async () =>
        {
            // The lowercase fragment finds a name spelled with a capital, in its middle, so the
            // match ignores case and position.
            var members = await Resolve<IConsumerMemberService>().Search("mart");

            Assert.Equal(new[] { "Alice Martin" }, members.Select(m => m.Name));
        });
    }
}
