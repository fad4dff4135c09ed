/*
 * Binding kinds start at 1, so the default 0 matches no member.
 */
namespace Configurator.TabServers
{
    enum BindingToServerType
    {
        ToRegular = 1,
        ToReservedServer = 2,
        ToReplicationServer = 3
    }
}
