/*
 * Checks the GUID-keyed helpers for an ObservableCollection of notifications. Each new
 * MobileNotification gets its own GUID, so a copy must take over the GUID explicitly to count as
 * the same item.
 */
using System.Collections.ObjectModel;
using Gartevik.Core.Extensions;
using Gartevik.Core.Models;
using Xunit;

namespace Gartevik.Tests.Core
{
    [Collection(HeadlessPlatformCollection.Name)]
    public class ObjectExtensionsTests
    {
        [Fact]
        public void AddOrReplace_replaces_the_item_with_the_same_GUID_in_place_and_adds_a_new_one()
        {
            var first = new MobileNotification { Subject = "first" };
            var second = new MobileNotification { Subject = "second" };
            var list = new ObservableCollection<MobileNotification> { first, second };

            var changed = new MobileNotification { GUID = first.GUID, Subject = "first, read" };
            // AddOrReplace returns true when it replaces an item, and the replacement stays at
            // index 0.
            Assert.True(list.AddOrReplace(changed));
            Assert.Equal(new[] { "first, read", "second" }, new[] { list[0].Subject, list[1].Subject });

            // It returns false when no GUID matches and it appends the item instead.
            Assert.False(list.AddOrReplace(new MobileNotification { Subject = "third" }));
            Assert.Equal(3, list.Count);
        }

        [Fact]
        public void Remove_by_GUID_removes_only_the_matching_item()
        {
            var first = new MobileNotification();
            var second = new MobileNotification();
            var list = new ObservableCollection<MobileNotification> { first, second };

            list.Remove(second.GUID);
            // An unknown GUID removes nothing and does not throw.
            list.Remove(System.Guid.NewGuid());

            Assert.Equal(new[] { first }, list);
        }
    }
}
