/*
 * Checkbox item for one car direction value: its label comes from CarUtils.GetDirectionStr, and it
 * starts unchecked.
 */
using System.Windows;
using GUISDK;
using GUISDK.Helpers;

namespace PlateRecognition.Client.Report
{
     class CarDirectionComboWithCheckBoxesVm : ComboWithCheckBoxesItem
    {
        public int Direction;

        public CarDirectionComboWithCheckBoxesVm(int direction) : base(Common.CarUtils.GetDirectionStr(direction))
        {
            Direction = direction;
            IsSelected = false;
        }
    }
}
