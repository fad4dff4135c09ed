/*
 * Extension that opens a modal setup dialog for a BaseCore and returns the dialog result. The
 * dialog holds one setup page, built from the core's kernel models settings.
 */
using Dalledor;
using Verify = Dalledor.Verify;
using Dalledor.Setup;
using Recar2.Internals;
using Recar2.Controls;
using System.Windows.Forms;
using System.Collections.Generic;

namespace Recar2
{
    public static class BaseCoreExtensions
    {
        public static DialogResult ShowSetupForm(this BaseCore core, IWin32Window owner = null) {
            Verify.Argument.IsNotNull(core, nameof(core));

            var setups = new List<ISetupControl>();
            setups.Add(new SetupModelsAndStencils(core._kernel.ModelsSettings));
            // The form is disposed as soon as ShowDialog returns, so each call builds and shows a
            // fresh dialog.
            using (var form = new SetupForm(setups))
                return form.ShowDialog(owner);
        }
    }
}
