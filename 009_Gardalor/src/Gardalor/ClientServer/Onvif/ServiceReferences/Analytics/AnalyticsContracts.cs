using System;
using System.ServiceModel;
using System.Xml.Serialization;

// ONVIF analytics service (tan) messages and types of AnalyticsEnginePort and IRuleEnginePort. The server answers
// the rule engine with RuleEnginePortStub, which reports no rules: the messages carry nothing that it reads or writes.
namespace Gardalor.ClientServer.Onvif.ServiceReferences.Analytics
{
	[Serializable]
	[XmlType(Namespace = OnvifXmlNamespaces.Schema)]
	public class MessageDescription { }

	[Serializable]
	[XmlType(Namespace = OnvifXmlNamespaces.Analytics)]
	public class Capabilities { }

	[Serializable]
	[XmlType(Namespace = OnvifXmlNamespaces.Schema)]
	public class SupportedAnalyticsModules { }

	[Serializable]
	[XmlType(Namespace = OnvifXmlNamespaces.Schema)]
	public class SupportedRules { }

	[MessageContract(WrapperName = "GetAnalyticsModuleOptions", WrapperNamespace = OnvifXmlNamespaces.Analytics, IsWrapped = true)]
	public class GetAnalyticsModuleOptionsRequest { }

	[MessageContract(WrapperName = "GetAnalyticsModuleOptionsResponse", WrapperNamespace = OnvifXmlNamespaces.Analytics, IsWrapped = true)]
	public class GetAnalyticsModuleOptionsResponse { }

	[MessageContract(WrapperName = "CreateAnalyticsModules", WrapperNamespace = OnvifXmlNamespaces.Analytics, IsWrapped = true)]
	public class CreateAnalyticsModulesRequest { }

	[MessageContract(WrapperName = "CreateAnalyticsModulesResponse", WrapperNamespace = OnvifXmlNamespaces.Analytics, IsWrapped = true)]
	public class CreateAnalyticsModulesResponse { }

	[MessageContract(WrapperName = "DeleteAnalyticsModules", WrapperNamespace = OnvifXmlNamespaces.Analytics, IsWrapped = true)]
	public class DeleteAnalyticsModulesRequest { }

	[MessageContract(WrapperName = "DeleteAnalyticsModulesResponse", WrapperNamespace = OnvifXmlNamespaces.Analytics, IsWrapped = true)]
	public class DeleteAnalyticsModulesResponse { }

	[MessageContract(WrapperName = "GetAnalyticsModules", WrapperNamespace = OnvifXmlNamespaces.Analytics, IsWrapped = true)]
	public class GetAnalyticsModulesRequest { }

	[MessageContract(WrapperName = "GetAnalyticsModulesResponse", WrapperNamespace = OnvifXmlNamespaces.Analytics, IsWrapped = true)]
	public class GetAnalyticsModulesResponse { }

	[MessageContract(WrapperName = "ModifyAnalyticsModules", WrapperNamespace = OnvifXmlNamespaces.Analytics, IsWrapped = true)]
	public class ModifyAnalyticsModulesRequest { }

	[MessageContract(WrapperName = "ModifyAnalyticsModulesResponse", WrapperNamespace = OnvifXmlNamespaces.Analytics, IsWrapped = true)]
	public class ModifyAnalyticsModulesResponse { }

	[MessageContract(WrapperName = "CreateRules", WrapperNamespace = OnvifXmlNamespaces.Analytics, IsWrapped = true)]
	public class CreateRulesRequest { }

	[MessageContract(WrapperName = "CreateRulesResponse", WrapperNamespace = OnvifXmlNamespaces.Analytics, IsWrapped = true)]
	public class CreateRulesResponse { }

	[MessageContract(WrapperName = "DeleteRules", WrapperNamespace = OnvifXmlNamespaces.Analytics, IsWrapped = true)]
	public class DeleteRulesRequest { }

	[MessageContract(WrapperName = "DeleteRulesResponse", WrapperNamespace = OnvifXmlNamespaces.Analytics, IsWrapped = true)]
	public class DeleteRulesResponse { }

	[MessageContract(WrapperName = "GetRules", WrapperNamespace = OnvifXmlNamespaces.Analytics, IsWrapped = true)]
	public class GetRulesRequest { }

	[MessageContract(WrapperName = "GetRulesResponse", WrapperNamespace = OnvifXmlNamespaces.Analytics, IsWrapped = true)]
	public class GetRulesResponse { }

	[MessageContract(WrapperName = "GetRuleOptions", WrapperNamespace = OnvifXmlNamespaces.Analytics, IsWrapped = true)]
	public class GetRuleOptionsRequest { }

	[MessageContract(WrapperName = "GetRuleOptionsResponse", WrapperNamespace = OnvifXmlNamespaces.Analytics, IsWrapped = true)]
	public class GetRuleOptionsResponse { }

	[MessageContract(WrapperName = "ModifyRules", WrapperNamespace = OnvifXmlNamespaces.Analytics, IsWrapped = true)]
	public class ModifyRulesRequest { }

	[MessageContract(WrapperName = "ModifyRulesResponse", WrapperNamespace = OnvifXmlNamespaces.Analytics, IsWrapped = true)]
	public class ModifyRulesResponse { }
}
