using System;
using System.Collections.Generic;
using Gardalor;
using GUISDK;
using GUISDK.Validators;
using Xunit;

namespace Backend.Tests.ClientGui
{
    public class GuiLogicTests
    {
        private class RangeValidator : ObjectValidator<int?>
        {
            protected override ValidationResult GetValidationResult()
            {
                if (ObjectToValidate == null)
                    return new ValidationResult(ValidationStatus.Error, "empty");
                return ObjectToValidate > 10
                    ? new ValidationResult(ValidationStatus.Warning, "large")
                    : new ValidationResult(ValidationStatus.Ok, string.Empty);
            }

            public void Reset()
            {
                PreviousResult = null;
            }
        }

        [Fact]
        public void ValidatorReportsOnlyChangedResultsUntilReset()
        {
            var validator = new RangeValidator();
            var reported = new List<ValidationResult>();
            validator.ValidationStatusChanged += reported.Add;

            validator.UpdateValidationObject(5);
            validator.UpdateValidationObject(7);
            validator.UpdateValidationObject(20);
            validator.UpdateValidationObject(null);
            validator.Reset();
            validator.UpdateValidationObject(null);

            Assert.Equal(new[] { ValidationStatus.Ok, ValidationStatus.Warning, ValidationStatus.Error, ValidationStatus.Error },
                reported.ConvertAll(r => r.Status).ToArray());
            Assert.Equal("empty", reported[3].ErrorMessage);
        }

        private class Description : ISecObjectOrChanelDescription
        {
            public Guid Id { get; } = Guid.NewGuid();
            public string Name { get; set; }
        }

        [Fact]
        public void CheckingASiteChecksItsSelectableChannelsAndMixedChannelsShowOnTheSite()
        {
            var site = new CheckableChannelTreeViewModel(new Description { Name = "site" }, TreeItemType.Object, true) { IsEnabled = true };
            var first = new CheckableChannelTreeViewModel(new Description { Name = "1" }, TreeItemType.Channel, false) { IsEnabled = true };
            var second = new CheckableChannelTreeViewModel(new Description { Name = "2" }, TreeItemType.Channel, false) { IsEnabled = true };
            var locked = new CheckableChannelTreeViewModel(new Description { Name = "3" }, TreeItemType.Channel, false) { IsEnabled = false };
            site.Children.Add(first);
            site.Children.Add(second);
            site.Children.Add(locked);

            site.IsChecked = true;
            Assert.True(first.IsChecked == true && second.IsChecked == true);
            Assert.False(locked.IsChecked);
            Assert.True(site.IsChecked);

            second.IsChecked = false;
            Assert.Null(site.IsChecked);
            Assert.True(first.IsChecked);

            first.IsChecked = false;
            Assert.False(site.IsChecked);
        }

        [Fact]
        public void ZoneCellsCoverTheirShareOfThePictureWithoutGaps()
        {
            var zone = new ZoneBase(new byte[,] { { 1, 0 }, { 0, 1 } });
            zone.InitPixelMap(5, 3);

            // Cell (0,0) covers columns 0..2 and rows 0..1; cell (1,1) columns 2..4 and rows 1..2.
            var expected = new byte[,]
            {
                { 1, 1, 1, 0, 0 },
                { 1, 1, 1, 1, 1 },
                { 0, 0, 1, 1, 1 }
            };
            Assert.Equal(expected, zone.pixelMap);
        }
    }
}
