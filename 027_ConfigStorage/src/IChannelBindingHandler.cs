using System.Threading.Tasks;

/// <summary>Binds the configuration's channels to servers (their own and their reserve servers) and reports the unbound ones.</summary>
internal interface IChannelBindingHandler
{
    void BindChannelsToServersAutomatic();

    Task BindChannelsToReservingServersAutomaticallyAsync();

    void CheckUnbindedChannels();
}
