/*
 * Expands or collapses a whole tree and reports either extreme.
 */
namespace Configurator.TabPermissions
{
    internal interface IExpandedTree
    {
        void ExpandAll(bool isExpanded);
        bool AreAllExpanded();
        bool AreAllCollapsed();
    }
}
