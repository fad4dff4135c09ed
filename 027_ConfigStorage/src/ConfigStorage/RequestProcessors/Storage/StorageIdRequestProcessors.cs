using System;
using ConfigStorage.StorageProviding;
using Gardalor;
using Gardalor.ClientServer;
using Gardalor.ConfigProviding;
using Gardalor.ConfigProviding.Requests;

namespace ConfigStorage.RequestProcessors.Storage
{
	/// <summary>
	/// The storage's id: this server's while it holds the storage, else the storage's server answers (RedirectService).
	/// It serves the request in the place of the single-server store's processor of the client-server library.
	/// </summary>
	[RequestProcessorRegInfo(NeedAuth = false, NeedConfig = false, NeedLicense = false, NeedSameVersion = false, CanExecuteWhenIncorrectState = true)]
	internal class GetStorageIdRequestProcessor : SingleObjectRequestProcessor<GetStorageIdRequest, Guid>
	{
		private readonly ISingleServerConfigReader _reader;
		private readonly RedirectService _redirectService;

		public GetStorageIdRequestProcessor(ServerProvidingService serverProvidingService)
		{
			_reader = serverProvidingService.SingleServerConfigReader;
			_redirectService = serverProvidingService.RedirectService;
		}

		protected override Guid ProcessAndGetResult(GetStorageIdRequest request)
		{
			return _redirectService.IsStorageHere ? _reader.TryGetServerId() : (Guid)_redirectService.Redirect(request);
		}
	}

	/// <summary>The storage's address: this server, as the client reached it, while it holds the storage, else the storage's server answers.</summary>
	[RequestProcessorRegInfo(NeedAuth = true, NeedConfig = false, NeedLicense = false, NeedSameVersion = false, CanExecuteWhenIncorrectState = true)]
	internal class GetStorageUrlRequestProcessor : SingleObjectRequestProcessor<GetStorageUrlRequest, string>
	{
		private readonly RedirectService _redirectService;

		public GetStorageUrlRequestProcessor(ServerProvidingService serverProvidingService)
		{
			_redirectService = serverProvidingService.RedirectService;
		}

		protected override string ProcessAndGetResult(GetStorageUrlRequest request)
		{
			return _redirectService.IsStorageHere ? request.ServerUrl : (string)_redirectService.Redirect(request);
		}
	}
}
