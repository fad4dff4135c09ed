/*
 * Code-behind for the groups editor view. It raises Activate whenever IsActive becomes true, and
 * it links the view model's colour with the colour picker in both directions. When the data
 * context becomes a group editor view model, ColorSetted moves the picker to the brush it carries.
 * When the user picks a colour, that colour is written back as an ARGB int into the group being
 * edited.
 */
using System;
using System.Windows;
using FaceRecognition.Client.Common;

namespace FaceRecognition.Client.FaceDatabase
{
    internal partial class FaceDatabaseGroupsEditor
    {
        private FaceDatabaseGroupEditorVm _faceDatabaseGroupEditorVm;
        public bool IsActive
        {
            get { return (bool)GetValue(IsActiveProperty); }
            set { SetValue(IsActiveProperty, value); }
        }

        public event Action Activate;


        /// <summary>
        /// The change callback acts only on a new value of true, so setting IsActive back to false
        /// raises nothing.
        /// </summary>
        public static readonly DependencyProperty IsActiveProperty =
            DependencyProperty.Register(nameof(IsActive), typeof(bool), typeof(FaceDatabaseGroupsEditor), new PropertyMetadata(false, IsActivePropertyChanged));


        public FaceDatabaseGroupsEditor()
        {
            InitializeComponent();
        }

        private static void IsActivePropertyChanged(DependencyObject obj, DependencyPropertyChangedEventArgs args)
        {
            var faceDatabaseGroupsEditor = obj as FaceDatabaseGroupsEditor;
            if(faceDatabaseGroupsEditor==null) return;
            if ((bool) args.NewValue)
            {
                faceDatabaseGroupsEditor.Activate?.Invoke();
            }
        }

        private void OnDataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            _faceDatabaseGroupEditorVm = e.NewValue as FaceDatabaseGroupEditorVm;
            if (_faceDatabaseGroupEditorVm != null)
            {
                // Subscribing here lets ColorSetted, raised by EditGroup and AddGroup, move the
                // picker to the colour of the group being edited.
                _faceDatabaseGroupEditorVm.ColorSetted += brush =>
                {
                    AccurateColorPicker.CurrentColor = brush;
                };
            }
        }

        private void ColorPickerControlView_OnCurrentColorSet(object sender, EventArgs e)
        {
            var color = AccurateColorPicker.CurrentColor.Color;
            int colorArgb = BrushColorIntConverterHelper.GetIntFromColor(color);
            // The picked colour goes only into the SelectedFaceGroup copy; the listed group
            // changes only when the view model saves it.
            _faceDatabaseGroupEditorVm.SelectedFaceGroup.ArgbColor = colorArgb;
        }
    }
}
