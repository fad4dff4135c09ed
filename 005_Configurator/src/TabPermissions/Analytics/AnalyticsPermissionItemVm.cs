/*
 * One analytics module row in the permissions list. It stores the module id, and its constructor
 * marks it as a non-header item.
 */
namespace Configurator.TabPermissions.Analytics
{
    using System;

    internal class AnalyticsPermissionItemVm : CheckableItemWithHeader
    {
        public Guid AnalyticsId { get; }

        public AnalyticsPermissionItemVm(bool isReadOnly, bool isEnabled, string text, Guid analyticsId)
        {
            IsReadOnly = isReadOnly;
            IsEnabled = isEnabled;
            TextDescription = text;
            AnalyticsId = analyticsId;
            IsHeader = false;
        }
    }
}
