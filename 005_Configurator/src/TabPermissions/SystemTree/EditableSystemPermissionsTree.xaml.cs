/*
 * Code-behind that creates one PermissionsTreeBuilder over this control's Tree element. Whenever
 * the data context becomes an EditableSystemPermissionsTreeVm, it hands that builder to the view
 * model and then reinitializes it.
 */
using System.Windows;
using System.Windows.Controls;
using Gardalor.Config;

namespace Configurator.TabPermissions.SystemTree
{
	public partial class EditableSystemPermissionsTree : UserControl
	{
        private readonly PermissionsTreeBuilder _permissionsTreeBuilder;

		public EditableSystemPermissionsTree()
		{
			InitializeComponent();
            // InitializeComponent has to run first, because the Tree element the builder wraps
            // exists only after it.
            _permissionsTreeBuilder = new PermissionsTreeBuilder(Tree, false);
        }

        private void OnDataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            // A null data context, or one of any other type, is ignored.
            if (!(e.NewValue is EditableSystemPermissionsTreeVm dataContext)) 
                return;

            // The builder is set before Reinitialize, so the view model already holds this
            // control's builder when it reinitializes.
            dataContext.PermissionsTreeBuilder = _permissionsTreeBuilder;
            dataContext.Reinitialize();
        }
    }
}
