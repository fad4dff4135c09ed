namespace Configurator.TabPermissions.Masters
{
    /// <summary>The user editor's view (UserPermissionsEditorVm): its layout is in the XAML.</summary>
    public partial class UserPermissionsEditorView
    {
        public UserPermissionsEditorView()
        {
            InitializeComponent();
        }
    }
}
