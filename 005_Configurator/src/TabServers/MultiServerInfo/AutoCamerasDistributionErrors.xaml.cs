/*
 * Shows a list of error strings as error notifications in a warnings-and-errors table inside an
 * OK/Cancel dialog. The view model, marked with a View attribute naming the control, creates the
 * table when constructed. Each assignment to Errors empties the table and adds one error
 * notification per string, so the table always matches the latest assignment.
 */
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Windows.Controls;
using Gardalor.ClientServer.Config;
using Configurator.TabApplying;
using GUISDK.GuiEngine;
using Localization;
using Strings = Localization.Strings;

namespace Configurator.TabServers.MultiServerInfo
{
    /// <summary>
    /// Показывает ошибки автоизменений распределения камер между серверами СКРТ.
    /// </summary>
    public partial class AutoCamerasDistributionErrors: UserControl
    {
        public AutoCamerasDistributionErrors()
        {
            InitializeComponent();
        }
    }

    [View(typeof(AutoCamerasDistributionErrors))]
    class AutoCamerasDistributionErrorsVm : ViewModelWithOkCancelOptions
    {
        public AutoCamerasDistributionErrorsVm()
            : base(Strings.Configurator.Autodistribution.AutodistributionErrorsHeader)
        {
            WarningsAndErrorsTableVm = new WarningsAndErrorsTableVm();
        }

        public AutoCamerasDistributionErrorsVm(IEnumerable<string> errors)
            : base(Strings.Configurator.Autodistribution.AutodistributionErrorsHeader)
        {
            // The table must exist before Errors is set on the next line, because the setter
            // rebuilds the table and would otherwise use a null table.
            WarningsAndErrorsTableVm = new WarningsAndErrorsTableVm();
            Errors = errors;
        }

        private IEnumerable<string> _errors;

        public IEnumerable<string> Errors
        {
            get
            {
                return _errors;
            }
            set
            {
                _errors = value;
                // The table is rebuilt on every assignment, even when the same sequence is
                // assigned again.
                UpdateErrorsTableViewModel();
            }
        }

        public WarningsAndErrorsTableVm WarningsAndErrorsTableVm
        {
            get { return NotifyPropertyGet(() => WarningsAndErrorsTableVm); }
            private set { NotifyPropertySet(() => WarningsAndErrorsTableVm, value); }
        }

        #region Private methods

        private void UpdateErrorsTableViewModel()
        {
            // Clearing comes before the null check, so assigning null leaves the table empty.
            WarningsAndErrorsTableVm.Notifications.Clear();

            if(_errors==null)
                return;

            foreach (var error in _errors)
            {
                // All notifications share this localized source and differ only in their message,
                // which is the error string.
                var errorSource = Strings.Configurator.Autodistribution.AutodistributionErrorSource;
                var notification = new Notification(NotificationType.Error, NotificationInitiatorType.Configurator, errorSource, error);
                WarningsAndErrorsTableVm.AddNotificationErrorsFirst(notification);
            }
        }

        #endregion
    }
}
