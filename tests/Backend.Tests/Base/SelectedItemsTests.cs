using System;
using System.Collections.Generic;
using Gardalor.Archiving;
using Gardalor.RealTimeFrameProviding;
using Gardalor.Util;
using Xunit;

namespace Backend.Tests.Base
{
    public class SelectedItemsTests
    {
        [Fact]
        public void AllSelectionAddsNoFilterAndASelectiveOneAddsOneGroup()
        {
            var options = new RawQueryOptions();
            RawQueryOptionsHelper.AddComparison(options, 1, ArchiveDbDataComparisonTypes.Equal, SelectedItems<EventCategories>.CreateAll());
            Assert.Equal(0, options.ComparisonsCount);

            RawQueryOptionsHelper.AddComparison(options, 1, ArchiveDbDataComparisonTypes.Equal,
                SelectedItems<EventCategories>.CreateSelective(EventCategories.Alarm, EventCategories.Error));
            Assert.Equal(1, options.ComparisonsCount);
            var group = options.GetComparison(0);
            Assert.Equal(new object[] { EventCategories.Alarm, EventCategories.Error }, group.ConvertAll(i => i.Data));
        }

        [Fact]
        public void NothingAndStrictSelectionsHoldExactlyTheirItems()
        {
            var nothing = SelectedItems<Guid>.CreateNothing();
            Assert.False(nothing.All);
            Assert.Empty(nothing.Items);

            var id = Guid.NewGuid();
            var strict = SelectedItemsStrict<Guid>.CreateStrictSelective(new List<Guid> { id });
            Assert.Equal(new[] { id }, strict.Items);
        }

        [Fact]
        public void NullSelectionsAreRefused()
        {
            Assert.Throws<ArgumentNullException>(() => SelectedItemsStrict<Guid>.CreateStrictSelective(null));
            Assert.Throws<ArgumentNullException>(() => new FindUnifiedLogEventsOptions(
                SelectedItemsStrict<Guid>.CreateStrictSelective(new Guid[0]), null,
                SelectedItemsStrict<Guid>.CreateStrictSelective(new Guid[0]), null, null,
                SelectedItems<EventInitiatorTypes>.CreateAll(), SelectedItems<Guid>.CreateAll(),
                true, 0, 10, null, default(Gardalor.NewArchive.ArchiveTypes)));
        }
    }
}
