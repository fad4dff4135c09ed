/*
 * Checkable tree item; bool? allows a third, null check state.
 */
namespace Configurator.TabPermissions
{
    internal interface ICheckableItem
    {
        bool? IsChecked { get; set; }
        bool IsHeader { get; }
        bool IsEnabled { get; }
    }
}
