using System;
using System.Collections.Generic;
using System.Linq;
using FaceRecognition.Common;
using Gardalor.Archiving;
using Xunit;

namespace Backend.Tests.FaceRecognition012
{
    /// <summary>
    /// The archive filter of the face reports: names by part, persons by group, identified faces.
    /// </summary>
    public class QueryOptionsTests
    {
        [Fact]
        public void NamePartsMatchAnywhereAndAGroupWithoutPersonsExcludesEveryKnownPerson()
        {
            var g1 = new FaceGroup(Guid.NewGuid(), "G1", 0);
            var a = new FaceRecord { Groups = { g1 } };
            var b = new FaceRecord { Groups = { new FaceGroup(Guid.NewGuid(), "G2", 0) } };

            var options = QueryOptionsHelper.GetQueryOptions(new List<FaceGroup> { new FaceGroup(Guid.NewGuid(), "G3", 0) },
                "ov", "", "ich", new List<FaceRecord> { a, b, a });

            var all = Enumerable.Range(0, options.ComparisonsCount).Select(i => options.GetComparison(i).Single()).ToList();
            Assert.Equal(new[] { 2, 4, 0, 0, 1 }, all.Select(c => c.ColIndex));
            Assert.Equal("%ov%", all[0].Data);
            Assert.Equal(ArchiveDbDataComparisonTypes.Like, all[1].DbDataComparisonTypes);
            Assert.Equal(new object[] { a.Id, b.Id }, all.Skip(2).Take(2).Select(c => c.Data));
            Assert.All(all.Skip(2).Take(2), c => Assert.Equal(ArchiveDbDataComparisonTypes.NotEqual, c.DbDataComparisonTypes));
        }
    }
}
