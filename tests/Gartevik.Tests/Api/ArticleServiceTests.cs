/*
 * Exercises the article services against the in-process API server as the signed-in consumer. A
 * read is recorded, then a comment and a like are posted on article 1. The server's stored rows,
 * the comment search and the article totals are checked, and checked again after both are undone.
 * The deletes need the GUIDs returned by the inserts, so the inserts must come first.
 */
using System.Linq;
using System.Threading.Tasks;
using Gartevik.Models;
using Gartevik.MobileConsumer.Services;
using Gartevik.Shared.Enumerations;
using Xunit;
using static Gartevik.Tests.Ui;

namespace Gartevik.Tests.Api
{
    [Collection(HeadlessPlatformCollection.Name)]
    public class ArticleServiceTests : ApiTestBase, IClassFixture<ApiServerFixture>
    {
        public ArticleServiceTests(ApiServerFixture fixture) : base(fixture)
        {
        }

        /// <summary>
        /// As ArticleDetailViewModel on article 1 (Bruno's approved comment and like, Alice's
        /// unapproved comment): read, comment, like, then unlike and delete the comment.
        /// </summary>
        [Fact]
        public void Reading_commenting_and_liking_an_article_are_stored_and_counted() => Run(async () =>
        {
            await SignInAsync("alice@example.com", "1234");
            var generic = Resolve<IGenericService>();
            // Matches comments on transaction 1 of type 2 that are approved or created by consumer
            // 1, so the signed-in consumer's own unapproved comments are returned too.
            var comments = "TransactionID:equals:1:and:SystemTransactionTypeID:equals:2:and:(IsApproved:equals:1:or:CreatedBy:equals:1)";

            await Resolve<IUserArticleReadService>().Insert(new UserArticleRead { ArticleID = 1 });
            var comment = await Resolve<IUserCommentService>().InsertOrUpdate(new UserComment { Text = "Booked for Saturday!", SystemTransactionTypeID = 2, TransactionID = 1 });
            var like = await Resolve<IUserReactionService>().InsertOrUpdate(new UserReaction { TransactionID = 1, SystemTransactionTypeID = 2, SystemUserReactionTypeID = (int)SystemUserReactionType.Like });

            // Reads the fake server's table directly, because the read has no client-side listing
            // to check; ConsumerID 1 is the signed-in account.
            Assert.Contains(Server.State.Rows("UserArticleRead"), r => r["ArticleID"].ToString() == "1" && r["ConsumerID"].ToString() == "1");
            Assert.Equal("Alice Martin", comment.CreatedBy_Name);
            // Sorting by ID descending puts the newest comment first, so Take(1) must be the one
            // just posted.
            Assert.Equal(new[] { comment.GUID }, (await generic.GetItemsLiveAsync_Search<UserComment>(comments, 50, 1, "", "ID", ApiSortOrder.DESC)).Take(1).Select(c => c.GUID));
            var article = await generic.GetItemLiveAsync<Article>(1);
            // Each total is one more than before the posts: one like becomes 2 and two comments
            // become 3.
            Assert.Equal((2, 3), (article.TotalLikes, article.TotalComments));

            Assert.True((await Resolve<IUserReactionService>().Delete(like.GUID)).IsDeleted);
            Assert.True((await Resolve<IUserCommentService>().Delete(comment.GUID)).IsDeleted);

            // After the delete, only the two comments that were already visible to this consumer
            // remain.
            Assert.Equal(2, (await generic.GetItemsLiveAsync_Search<UserComment>(comments, 50, 1, "", "ID", ApiSortOrder.DESC)).Count);
            article = await generic.GetItemLiveAsync<Article>(1);
            Assert.Equal((1, 2), (article.TotalLikes, article.TotalComments));
        });
    }
}
