using System;
using System.CodeDom.Compiler;
using System.ServiceModel;
using System.Xml.Serialization;
using Gardalor.ClientServer.Onvif;


namespace Gardalor.ClientServer.Onvif.ServiceReferences.Analytics
{
	[GeneratedCode("System.ServiceModel", "4.0.0.0")]
	[ServiceContract(Namespace = "http://www.onvif.org/ver20/analytics/wsdl", Name = "RuleEnginePort", ConfigurationName = "RuleEnginePort")]
	internal interface IRuleEnginePort
	{
		[XmlSerializerFormat]
		[ServiceKnownType(typeof(MessageDescription))]
		[OperationContract(Action = "http://www.onvif.org/ver20/analytics/wsdl/GetSupportedRules")]
		[return: MessageParameter(Name = "SupportedRules")]
		SupportedRules GetSupportedRules(string ConfigurationToken);

		[XmlSerializerFormat]
		[ServiceKnownType(typeof(MessageDescription))]
		[OperationContract(Action = "http://www.onvif.org/ver20/analytics/wsdl/CreateRules")]
		CreateRulesResponse CreateRules(CreateRulesRequest request);

		[XmlSerializerFormat]
		[ServiceKnownType(typeof(MessageDescription))]
		[OperationContract(Action = "http://www.onvif.org/ver20/analytics/wsdl/DeleteRules")]
		DeleteRulesResponse DeleteRules(DeleteRulesRequest request);

		[XmlSerializerFormat]
		[ServiceKnownType(typeof(MessageDescription))]
		[OperationContract(Action = "http://www.onvif.org/ver20/analytics/wsdl/GetRules")]
		[return: MessageParameter(Name = "Rule")]
		GetRulesResponse GetRules(GetRulesRequest request);

		[XmlSerializerFormat]
		[ServiceKnownType(typeof(MessageDescription))]
		[OperationContract(Action = "http://www.onvif.org/ver20/analytics/wsdl/GetRuleOptions")]
		[return: MessageParameter(Name = "RuleOptions")]
		GetRuleOptionsResponse GetRuleOptions(GetRuleOptionsRequest request);

		[XmlSerializerFormat]
		[ServiceKnownType(typeof(MessageDescription))]
		[OperationContract(Action = "http://www.onvif.org/ver20/analytics/wsdl/ModifyRules")]
		ModifyRulesResponse ModifyRules(ModifyRulesRequest request);
	}
}
