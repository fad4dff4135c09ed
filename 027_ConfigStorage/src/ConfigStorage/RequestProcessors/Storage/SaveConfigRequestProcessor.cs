using Gardalor;
using Gardalor.ClientServer;
using Gardalor.Config;
using Gardalor.ConfigProviding;
using Gardalor.ConfigProviding.Requests;

namespace ConfigStorage.RequestProcessors.Storage
{
	/// <summary>
	/// The configuration saved by a client (the configurator's SaveConfigRequest), from a user who may configure: it goes
	/// through the storage's save (its revision check, new revision, backup), which hands it to the running server. It
	/// serves the request in the place of the single-server store's processor of the client-server library.
	/// </summary>
	[RequestProcessorRegInfo(NeedAuth = true, NeedConfig = false, NeedLicense = false, NeedSameVersion = false, CanExecuteWhenIncorrectState = true)]
	internal class SaveConfigRequestProcessor : SingleObjectRequestProcessor<SaveConfigRequest, CommonConfigInfo>
	{
		private readonly IConfigWriter _configWriter;
		private readonly IAuthorizator _authorizator;

		public SaveConfigRequestProcessor(IConfigWriter configWriter, IAuthorizator authorizator)
		{
			_configWriter = configWriter;
			_authorizator = authorizator;
		}

		protected override CommonConfigInfo ProcessAndGetResult(SaveConfigRequest request)
		{
			StorageAccess.CheckCanConfigure(_authorizator, request.AuthInfo);
			if (request.Config == null)
				throw new ConfigProviderNullableException("config");
			_configWriter.SaveConfig(request.Config);
			return new CommonConfigInfo(request.Config.RevId, request.Config.PrevRevId, request.Config.TimeStamp);
		}
	}
}
