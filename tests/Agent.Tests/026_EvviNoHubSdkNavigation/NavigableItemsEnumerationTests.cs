using System;
using System.Linq;
using EvviNo.Hub.Sdk.Navigation;
using Xunit;

namespace Agent.Tests.HubSdkNavigation
{
    public class NavigableItemsEnumerationTests
    {
        private class Pages : NavigableItemsEnumeration
        {
            public Pages(Type type) : base(type)
            {
            }
        }

        private class Dialogs : NavigableItemsEnumeration
        {
            public Dialogs(Type type) : base(type)
            {
            }
        }

        [Fact]
        public void Items_AreEqualOnlyForTheSameKindAndPage_AndSortInCreationOrder()
        {
            var second = new Pages(typeof(string));
            var first = new Pages(typeof(int));
            var same = new Pages(typeof(string));

            Assert.True(second.Equals(same));
            Assert.Equal(second.GetHashCode(), same.GetHashCode());
            Assert.False(second.Equals(new Dialogs(typeof(string))));
            Assert.Equal(new[] { second.Id, first.Id, same.Id }, new NavigableItemsEnumeration[] { same, first, second }.OrderBy(item => item).Select(item => item.Id));
            Assert.Throws<ArgumentNullException>(() => new Pages(null));
        }
    }
}
