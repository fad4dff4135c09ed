/*
 * Two group categories for the permissions editor, each carrying a Description key for its label.
 */
using System.ComponentModel;


namespace Configurator.TabPermissions.Masters
{
    enum GroupCategory
    {
        [Description("Configurator.PermissionsEditor.JuniourAdmin")]
        JuniorAdmininstartor,

        [Description("Configurator.PermissionsEditor.Operator")]
        Operator
    }
}
