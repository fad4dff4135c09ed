/*
 * Answers the unauthenticated "status" request with a plain-text report of four localized lines:
 * configuration name, current server state, server init time in local time, and full version. The
 * report is returned with HTTP 200.
 */
using System;
using System.Net;
using Gardalor.ClientServer;
using Gardalor.Config;

[RawRequestProcessorRegInfo(RequestName = "status", NeedAuth = false, RequestProcessorType = typeof(StatusRequestProcessor))]

class StatusRequestProcessor : RequestProcessorBase
{
	private readonly IGeneralConfigParamsReader _generalConfigParams;
	private readonly IServerStatesManager _serverStatesManager;

	public StatusRequestProcessor(IGeneralConfigParamsReader generalConfigParams, IServerStatesManager serverStatesManager)
	{
		_generalConfigParams = generalConfigParams;
		_serverStatesManager = serverStatesManager;
	}

	public override void ProcessRequest()
	{
		string configName;
		// When there is no configuration, a localized not-configured message takes the place of
		// the name.
		if (!_generalConfigParams.ConfigExists)
		{
			configName = Localization.Strings.ServerLib.HtmlServerNotConfigured;
		}
		else
		{
			configName = _generalConfigParams.Name;
		}

		var state = ConvertServerStateToString(_serverStatesManager.GetState());
		var initTime = ServerContext.GetServerInitTime().ToLocalTime();

		// Each of the first three lines ends with Environment.NewLine; the version line has no
		// line break and puts a colon after its label.
		string status = string.Format("{0} {1}{2}", Localization.Strings.BelsaTia.MainWindow.ConfigurationName, configName, Environment.NewLine);
		status += string.Format("{0} {1}{2}", Localization.Strings.BelsaTia.MainWindow.CurrentState, state, Environment.NewLine);
		status += string.Format("{0} {1}{2}", Localization.Strings.BelsaTia.MainWindow.ServerInitTime, initTime, Environment.NewLine);
		status += string.Format("{0}: {1}", Localization.Strings.BelsaTia.MainWindow.ServerVersion, ApplicationInfo.GetVersionInfo().GetFullVersion());
		TrySetResult(HttpStatusCode.OK, status);
	}

	private static string ConvertServerStateToString(Enum state)
	{
		string descr = GetRawAttributeDescription(state);
		return Localization.LocalizationManager.Instance.Translate(descr);
	}

	/// <summary>
	/// Reads the DescriptionAttribute on the enum member named by the value's ToString and falls
	/// back to that name when the attribute is absent; ConvertServerStateToString then passes the
	/// result to the localization manager as a translation key.
	/// </summary>
	private static string GetRawAttributeDescription(Enum e)
	{
		object[] attrs = e
			.GetType()
			.GetField(e.ToString())
			.GetCustomAttributes(typeof (System.ComponentModel.DescriptionAttribute), false);
		if (attrs.Length > 0)
		{
			return ((System.ComponentModel.DescriptionAttribute) attrs[0]).Description;
		}
		return e.ToString();
	}
}
