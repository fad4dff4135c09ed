/*
 * Plugs cross-camera tracking into the process-step search: the constructor hands everything to
 * the base class, and the CreateRequest override builds a CrossCameraTrackingProcessStepRequest
 * from the request id, auth info, parameters and archive type.
 */
using Gardalor;
using Gardalor.Analysis.CrossCameraTracking;
using Gardalor.Archiving;
using Gardalor.Archiving.InteractiveSearch;
using Gardalor.ClientServer;
using Gardalor.Common.CommonObjectModel;
using Gardalor.Config;
using Gardalor.NewArchive;

public class CrossCameraTrackingSearch : ProcessStepSearch
{
	public CrossCameraTrackingSearch(InteractiveSearchParams searchParams, SecServer server) : base(searchParams, server)
	{
	}

	protected override ServerRequest CreateRequest(string requestId, InteractiveSearchParams searchParams, AuthInfo authInfo, ArchiveTypes archiveType)
	{
		return new CrossCameraTrackingProcessStepRequest(requestId, authInfo, searchParams, archiveType);
	}
}
