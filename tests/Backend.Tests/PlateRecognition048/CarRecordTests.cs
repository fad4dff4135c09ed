using PlateRecognition.Common;
using Xunit;

namespace Backend.Tests.PlateRecognition048
{
    public class CarRecordTests
    {
        [Fact]
        public void A_record_matches_a_plate_whatever_its_spaces_and_case()
        {
            var record = new CarRecord { LicensePlateNumber = "a 123 bc 77" };

            Assert.True(record.Like("A123BC77"));
            Assert.True(record.Like(" a123 Bc77 "));
            Assert.False(record.Like("A123BC7"));
            Assert.False(record.Like("A123BC78"));
            Assert.Equal("A123BC77", record.GetLicensePlateNumberWithOutWhitespace());
            // Records with different ids but the same plate are one car.
            Assert.True(record.Equals(new CarRecord { LicensePlateNumber = "A123BC77" }));
        }
    }
}
