/*
 * Sets up the permissions view when its data context becomes a PermissionsEditorVm and ignores any
 * other context. It hands the shared system-rights builder to the view model's system tree and
 * builds a read-only tree for the view model's Id. It then creates a new plans view model over the
 * config, builds its tree the same way and calls FinishLoading.
 */
using System.Windows;
using System.Windows.Controls;
using Configurator.TabPermissions.Plans;
using GUISDK;

namespace Configurator.TabPermissions
{
	public partial class PermissionsEditor : UserControl
	{
		private PermissionsEditorVm _viewModel;
		private readonly PermissionsTreeBuilder _permissionsTreeBuilder;

		public PermissionsEditor()
		{
			InitializeComponent();
			// Created once per control and handed to each new view model, so every view model
			// shares the same PermissionsTree.
			_permissionsTreeBuilder = new PermissionsTreeBuilder(PermissionsTree, false);
		}

		private void PermissionsEditorOnDataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
		{
			_viewModel = e.NewValue as PermissionsEditorVm;
			if (_viewModel == null)
			{
				return;
			}
			var systemPermissionsTreeVm = _viewModel.SystemPermissionsTreeVm;
			systemPermissionsTreeVm.PermissionsTreeBuilder = _permissionsTreeBuilder;
			systemPermissionsTreeVm.InitializeReadonlyTree(_viewModel.Id);

			var config = _viewModel.Config;
			var plansTreeBuilder = new PlansTreeBuilder(PlansTree, config, true);
			// A new plans view model replaces the old one on every context change, so plans state
			// is never carried over.
			_viewModel.ReadonlyPlansPermissionTreeVm = new ReadonlyPlansPermissionTreeVm(config);
			var readonlyPlansPermissionTreeVm = _viewModel.ReadonlyPlansPermissionTreeVm;
			readonlyPlansPermissionTreeVm.PlansTreeBuilder = plansTreeBuilder;
			readonlyPlansPermissionTreeVm.ReBuildTree(_viewModel.Id);

			// Raised only after both trees are built, and skipped when no handler is set.
			_viewModel.FinishLoading?.Invoke();
		}
	}
}
