using System.ComponentModel;
using Gardalor.Events;
using Localization;
using Xunit;

namespace Backend.Tests.Base
{
    public class LocalizationTests
    {
        private enum SampleEnum
        {
            [Description("Common.Sample.First")]
            First = 1,
            Second = 2,
        }

        [Fact]
        public void StringsWithoutLanguageDataComeBackAsTheirKeys()
        {
            Assert.Equal("BelsaTia.MainWindow.ArchiveDepth", Localization.Strings.BelsaTia.MainWindow.ArchiveDepth);
            Assert.NotNull(LocalizationManager.Instance.CurrentLanguage);
        }

        [Fact]
        public void EnumDescriptionsAreTranslatedThroughTheManager()
        {
            var list = EnumDescriptionUtils.GetEnumDescriptionsListFromType(typeof(SampleEnum), LocalizationManager.Instance);
            var only = Assert.Single(list);
            Assert.Equal("Common.Sample.First", only.Description);
            Assert.Equal(1, only.IntValue);

            var missing = EnumDescriptionUtils.GetEnumDescriptionFromIntValue(typeof(SampleEnum), 5, LocalizationManager.Instance);
            Assert.Equal(string.Empty, missing.Description);
            Assert.Equal(0, missing.IntValue);
        }
    }
}
