/*
 * Returns the current permissions as expandable trees.
 */
using System.Collections.Generic;

namespace Configurator.TabPermissions
{
    internal interface IExpandedTreeBuilder
    {
        List<IExpandedTree> GetCurrentPermission();
    }
}
