/*
 * When the control's data context becomes a PermissionsEditorVm, recreates the inner
 * PermissionEditor's users-and-groups tree root and gives the view model a new
 * UsersAndGroupsTreeBuilder bound to that root and the view model's config. It then passes the
 * view model down as the editor's data context.
 */
using System.Windows;
using System.Windows.Controls;
using GUISDK;

namespace Configurator.TabPermissions
{
	public partial class PermissionsEditorWrapper : UserControl
	{
		public PermissionsEditorWrapper()
		{
			InitializeComponent();
			DataContextChanged += OnDataContextChanged;
		}

		private void OnDataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
		{
			var permissionsEditorVm = e.NewValue as PermissionsEditorVm;
			// Any other data context, including null, is ignored and the existing tree is left in
			// place.
			if (permissionsEditorVm == null)
				return;
			var usersAndGroupsTreeCollection = PermissionEditor.UsersAndGroupsTree;
			usersAndGroupsTreeCollection.ReCreateRootCollection();
			var rootTreeViewModel = usersAndGroupsTreeCollection.GetRoot();
			var config = permissionsEditorVm.Config;
			var builder = new UsersAndGroupsTreeBuilder(rootTreeViewModel, config, permissionsEditorVm.DisabledFeaturesInfo);
			permissionsEditorVm.UserAndGroupsTreeBuilder = builder;
			PermissionEditor.DataContext = permissionsEditorVm;
		}
	}
}
