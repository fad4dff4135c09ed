/*
 * Registers an authenticated handler for the "archivefragments" request that adds no logic of its
 * own and relies entirely on ServerSettingsRequestProcessor, passing both dependencies through.
 */
using Gardalor.ClientServer;
using Gardalor.Config.ConfigProviding;

[RawRequestProcessorRegInfo(NeedAuth = true, RequestName = "archivefragments", RequestProcessorType = typeof(ArchiveFragmentsRequestProcessor))]
class ArchiveFragmentsRequestProcessor : ServerSettingsRequestProcessor
{
	public ArchiveFragmentsRequestProcessor(PlatformServicesProvider platformServicesProvider, IServerSettingsCache serverSettingsCache)
		: base(platformServicesProvider, serverSettingsCache)
	{

	}
}
