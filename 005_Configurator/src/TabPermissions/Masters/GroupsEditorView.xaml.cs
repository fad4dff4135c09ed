namespace Configurator.TabPermissions.Masters
{
    /// <summary>The group editor's view (GroupsEditorVm): its layout is in the XAML.</summary>
    public partial class GroupsEditorView
    {
        public GroupsEditorView()
        {
            InitializeComponent();
        }
    }
}
