/*
 * Code-behind for the record editor view. It exposes FocusSetted, which becomes true once the
 * first text box gets focus, and OnEditingOpened, which refreshes the combo box text.
 */
using System.Windows;

namespace FaceRecognition.Client.FaceDatabase
{
    internal partial class FaceDatabaseRecordEditor
    {
        public bool FocusSetted
        {
            get { return (bool)GetValue(FocusSettedProperty); }
            set { SetValue(FocusSettedProperty, value); }
        }

        /// <summary>
        /// Defaults to false; within this class it is only ever set to true.
        /// </summary>
        public static readonly DependencyProperty FocusSettedProperty =
            DependencyProperty.Register(nameof(FocusSetted), typeof(bool), typeof(FaceDatabaseRecordEditor), new PropertyMetadata(false));

        public FaceDatabaseRecordEditor()
        {
            InitializeComponent();
        }

        public void OnEditingOpened()
        {
           ComboBoxWithCheckBoxes.SetText();
        }

        private void TextBoxFocusedFirst_OnGotFocus(object sender, RoutedEventArgs e)
        {
            FocusSetted = true;
        }
    }
}
