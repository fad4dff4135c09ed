using System;
using System.Linq;
using System.Reflection;
using Gardalor;
using Gardalor.ClientServer.Onvif.ServiceReferences.Analytics;
using Gardalor.RealTimeFrameProviding;

/// <summary>
/// The WS-Security check of every ONVIF endpoint: the digest of the "onvif" user, salted with the ONVIF password.
/// </summary>
internal class UsernameValidator : SoapParsingMessageInspector
{
	public UsernameValidator(string wsSecuritySha1PasswordDigestSalt)
		: base(wsSecuritySha1PasswordDigestSalt)
	{
	}
}

/// <summary>
/// The ONVIF analytics rule engine endpoint: the server runs no ONVIF rules, so it reports none and refuses to
/// create, change or delete any.
/// </summary>
internal class RuleEnginePortStub : IRuleEnginePort
{
	public static string BuildAnalyticsUrl(string baseAddress)
	{
		return string.Format("{0}{1}", baseAddress, OnvifConstants.AnalyticsServicePath);
	}

	public SupportedRules GetSupportedRules(string ConfigurationToken)
	{
		return new SupportedRules();
	}

	public GetRulesResponse GetRules(GetRulesRequest request)
	{
		return new GetRulesResponse();
	}

	public GetRuleOptionsResponse GetRuleOptions(GetRuleOptionsRequest request)
	{
		return new GetRuleOptionsResponse();
	}

	public CreateRulesResponse CreateRules(CreateRulesRequest request)
	{
		throw new NotSupportedException();
	}

	public DeleteRulesResponse DeleteRules(DeleteRulesRequest request)
	{
		throw new NotSupportedException();
	}

	public ModifyRulesResponse ModifyRules(ModifyRulesRequest request)
	{
		throw new NotSupportedException();
	}
}

internal partial class OnvifEventDistributor
{
	/// <summary>
	/// An event goes to ONVIF subscribers when its class carries EventIsUsedInOnvifAttribute with at least one
	/// topic; the answer is kept per event class.
	/// </summary>
	private bool IsEventCompatibleWithOnvifServer(RawEvent rawEvent, out string[] onvifEventTopics)
	{
		var type = rawEvent.GetType();
		if (!_eventTopicsByType.TryGetValue(type, out onvifEventTopics))
		{
			var attribute = type.GetCustomAttribute<EventIsUsedInOnvifAttribute>(false);
			onvifEventTopics = attribute?.OnvifEventTopics ?? new string[0];
			_eventTopicsByType.Add(type, onvifEventTopics);
		}

		return onvifEventTopics.Length != 0;
	}
}

/// <summary>
/// Logs what an ONVIF endpoint fails with; the fault that the client gets stays the one WCF builds (exception details
/// only where the service includes them).
/// </summary>
internal class ServiceErrorHandler : System.ServiceModel.Dispatcher.IErrorHandler
{
	public bool HandleError(Exception error)
	{
		OnvifLog.LogInfoException(error, "ONVIF request failed");
		return true;
	}

	public void ProvideFault(Exception error, System.ServiceModel.Channels.MessageVersion version, ref System.ServiceModel.Channels.Message fault)
	{
	}
}
