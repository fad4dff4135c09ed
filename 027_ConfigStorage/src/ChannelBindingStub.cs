/*
 * Supplies an IChannelBindingHandler whose binding and check calls do nothing and complete at
 * once.
 */
using System.Threading.Tasks;

internal class ChannelBindingStub : IChannelBindingHandler
{
    public void BindChannelsToServersAutomatic()
    {
    }
    public Task BindChannelsToReservingServersAutomaticallyAsync()
    {
        return Task.CompletedTask;
    }
    public void CheckUnbindedChannels()
    {
    }
}
