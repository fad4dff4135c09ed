namespace Configurator.TabApplying
{
    /// <summary>The table of the errors and warnings of a WarningsAndErrorsTableVm (its DataContext), errors first.</summary>
    public partial class WarningsAndErrorsTable
    {
        public WarningsAndErrorsTable()
        {
            InitializeComponent();
        }
    }
}
