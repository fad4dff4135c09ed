/*
 * Converts one server from the common config into its REST form, pairing the server's total
 * license limits with the amounts in use as computed by LicenseCheckHelper.
 */
using System;
using System.Linq;
using Gardalor.Config;
using ConfigStorage.Rest.Objects.System;

internal class RestServerMapper
{
    public RestServer ToRestServer(CommonConfig config, Guid serverId)
    {
        // First throws InvalidOperationException when no server has this Id, so callers must pass
        // an Id present in config.Servers.
        var server = config.Servers.First(secServer => secServer.Id == serverId);
        var totalLicParams = server.LicParams;
        var usedLicParams = LicenseCheckHelper.GetUsedLicParams(config, serverId);
        return new RestServer
        {
            Id = server.Id,
            Name = server.Name,
            Hostname = server.Ip,
            Port = server.Port,
            IsReplicationServer = server.IsReplicationServer,
            UseFastReservation = server.UseFastReservation,
            TotalLicParams = ToRestLicParams(totalLicParams),
            UsedLicParams = ToRestLicParams(usedLicParams)
        };
    }

    /// <summary>
    /// Used for both total and used limits so both share one layout; each Max count is copied as
    /// is, and MaxAutoMarshalChannels becomes PlateRecognLightChannels.
    /// </summary>
    private RestLicParams ToRestLicParams(LicParams licParams)
    {
        return new RestLicParams
        {
            Channels = licParams.MaxCameras,
            SoundChannels = licParams.MaxSoundChannels,
            PtzChannels = licParams.MaxPTZChannels,
            FaceRecognitionChannels = licParams.MaxFaceRecognChannels,
            PlateRecognCompleteChannels = licParams.MaxPlateRecognChannels,
            PlateRecognLightChannels = licParams.MaxAutoMarshalChannels,
            PeopleCounterChannels = licParams.MaxPeopleCntChannels,
            ReservedChannels = licParams.MaxReservedChannels
        };
    }
}
