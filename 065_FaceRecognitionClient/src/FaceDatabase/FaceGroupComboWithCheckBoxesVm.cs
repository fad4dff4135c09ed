/*
 * Item for a checkbox combo that shows a face group by name, wraps the group in a
 * FaceDatabaseGroupVm and starts checked or unchecked as given.
 */
using System.Collections.Generic;
using System.Windows.Media;
using FaceRecognition.Client.Common;
using FaceRecognition.Common;
using GUISDK;

namespace FaceRecognition.Client.FaceDatabase
{
    internal class FaceGroupComboWithCheckBoxesVm : ComboWithCheckBoxesItem
    {
         public FaceDatabaseGroupVm Group;

         public FaceGroupComboWithCheckBoxesVm(FaceGroup group, bool isSelected, Color color) : base(group.Name)
        {
            Group = new FaceDatabaseGroupVm(group);
            IsSelected = isSelected;
            var colors = new List<Color>{color};
            // A one-colour list gives a brush with a single strip filling the whole 200 by 200
            // area.
            BackgroudColor = colors.GetBrushFromColor();
        }
    }
}
