/*
 * Checks the transaction search behind a consumer's accounting list against the test server. After
 * sign-in it loads the consumer's member record for its billing profile. It then searches that
 * profile's transactions created from ten days ago until tomorrow, sorted by CreatedDate
 * descending, and expects the two seeded rows in that order.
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
    public class AccountingTests : ApiTestBase, IClassFixture<ApiServerFixture>
    {
        public AccountingTests(ApiServerFixture fixture) : base(fixture)
        {
        }

        /// <summary>
        /// As QueryAccountingTransactionViewModel with a custom range of the last ten days: the
        /// member's billing profile, then its transactions in the range, newest first.
        /// </summary>
        [Fact]
        public void The_transactions_of_a_date_range_are_listed_newest_first() => Run(async () =>
        {
            await SignInAsync("alice@example.com", "1234");
            var generic = Resolve<IGenericService>();
            var member = (await generic.GetItemsLiveAsync_Search<ConsumerMember>($"ID:equals:{Settings.ConsumerID}")).Single();
            var from = DateTime.Now.Date.AddDays(-10).ToHttpParameterDate();
            // The upper bound is tomorrow's date, so transactions created at any time today still
            // come before it.
            var to = DateTime.Now.Date.AddDays(1).ToHttpParameterDate();
            var criteria = $"(BillingProfileID:equals:{member.BillingProfileID}):and:(CreatedDate:greater_than:{from}):and:(CreatedDate:less_than:{to})";

            var rows = await generic.GetItemsLiveAsync_Search<AccountingTransaction>(criteria, null, 1, null, "CreatedDate", ApiSortOrder.DESC);

            Assert.Equal(new[] { "AT000001", "AT000002" }, rows.Select(t => t.TransactionNo));
            // The amounts line up with the transaction numbers above, so the debit of 20 is the
            // newer row.
            Assert.Equal(new[] { -20m, 50m }, rows.Select(t => t.Amount));
        });
    }
}
