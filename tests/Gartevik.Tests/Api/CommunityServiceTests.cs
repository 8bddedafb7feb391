/*
 * Creates a community as the signed-in consumer. It then invites an address that has an account,
 * an address that does not, and the second address once more. It checks the consumer's community
 * list, each invitation result and the resulting member list.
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
    public class CommunityServiceTests : ApiTestBase, IClassFixture<ApiServerFixture>
    {
        public CommunityServiceTests(ApiServerFixture fixture) : base(fixture)
        {
        }

        /// <summary>As CommunityViewModel: a new community, a member with an account and an invitation by e-mail.</summary>
        [Fact]
        public void A_created_community_gets_its_members_and_invitations() => Run(async () =>
        {
            await SignInAsync("alice@example.com", "1234");
            var communities = Resolve<ICommunityService>();

            var community = await communities.Insert(new Community { Name = "Padel friends", Description = "Saturday games." });
            var member = await communities.InsertInvitation(new CommunityMember { Consumer_Email = "bruno@example.com", CommunityID = community.ID });
            var invited = await communities.InsertInvitation(new CommunityMember { Consumer_Email = "eve@example.com", CommunityID = community.ID });
            // The repeat invitation is refused with AlreadyInvited instead of adding a second
            // member row.
            var again = await communities.InsertInvitation(new CommunityMember { Consumer_Email = "eve@example.com", CommunityID = community.ID });

            Assert.Contains(await communities.GetByConsumer(), c => c.ID == community.ID);
            // An address that matches an account is linked to that consumer (ID 2); an unknown
            // address leaves ConsumerID null.
            Assert.True(member.IsSuccessful && member.ConsumerID == 2);
            Assert.True(invited.IsSuccessful && invited.ConsumerID == null);
            Assert.True(!again.IsSuccessful && again.AlreadyInvited);
            var members = await communities.GetMembers(community.ID);
            // The creator is listed first, followed by both invitees, including the pending one.
            Assert.Equal(new[] { "alice@example.com", "bruno@example.com", "eve@example.com" }, members.Select(m => m.Consumer_Email));
            // Only account holders count as members, so the address without an account shows
            // false.
            Assert.Equal(new[] { true, true, false }, members.Select(m => m.IsMember));
        });
    }
}
