/*
 * Wraps one FaceGroup for display by copying its name, id, alarm flag and colour into bindable
 * properties, and keeps a brush in step with the colour. The FaceGroup it was built from stays in
 * Group while the editable properties change.
 */
using System;
using System.Collections.Generic;
using System.Windows.Input;
using System.Windows.Media;
using FaceRecognition.Client.Common;
using FaceRecognition.Common;
using GUISDK.Helpers;

namespace FaceRecognition.Client.FaceDatabase
{
    internal class FaceDatabaseGroupVm : BaseViewModel
    {
        public readonly FaceGroup Group;
        public Guid Id { get; }

        private int _argbColor;

        /// <summary>
        /// ArgbColor raises no change notification of its own. Each set rebuilds GroupsBrush, whose
        /// setter does notify, and -1 maps straight to transparent without going through the
        /// converter.
        /// </summary>
        public int ArgbColor
        {
            get { return _argbColor; }
            set
            {
                _argbColor = value;
                var color = _argbColor == -1 ? Colors.Transparent : BrushColorIntConverterHelper.GetColorFromInt(ArgbColor);
                GroupsBrush = BrushColorIntConverterHelper.GetBrushFromColor(new List<Color> { color });
            }
        }

        public string Name
        {
            get { return NotifyPropertyGet(() => Name); }
            set { NotifyPropertySet(() => Name, value); }
        }

        public DrawingBrush GroupsBrush
        {
            get { return NotifyPropertyGet(() => GroupsBrush); }
            set { NotifyPropertySet(() => GroupsBrush, value); }
        }

        public bool IsAlarm
        {
            get { return NotifyPropertyGet(() => IsAlarm); }
            set { NotifyPropertySet(() => IsAlarm, value); }
        }

        public ICommand DoubleClickCommand
        {
            get { return NotifyPropertyGet(() => DoubleClickCommand); }
            set { NotifyPropertySet(() => DoubleClickCommand, value); }
        }

        public FaceDatabaseGroupVm(FaceGroup faceGroup)
        {
            Group = faceGroup;
            Name = faceGroup.Name;
            Id = faceGroup.Id;
            IsAlarm = faceGroup.Intercept;
            // Assigned through the property rather than the field, so GroupsBrush is already built
            // when construction finishes.
            ArgbColor = faceGroup.Color;
        }
    }
}
