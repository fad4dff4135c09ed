using System.Xml.Serialization;
using System.Xml;
using System.Xml.Schema;
using System.Diagnostics;
using System.ServiceModel;

namespace CalraTec
{
	/// <summary> Запрос выполнения операции </summary>
	[MessageContract(WrapperName="Process", WrapperNamespace="http://www.beltanosecurity.ru", IsWrapped=true)]
	[System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
	[System.Diagnostics.DebuggerStepThroughAttribute()]
	[System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
	public class ProcessRequest
	{
		
		[System.ServiceModel.MessageBodyMemberAttribute(Namespace="http://www.beltanosecurity.ru", Order=0)]
		[System.Xml.Serialization.XmlElementAttribute(IsNullable=true)]
		public Operation operation;
		
		[System.ServiceModel.MessageBodyMemberAttribute(Namespace="http://www.beltanosecurity.ru", Order=1)]
		public string connectionId;
		
		public ProcessRequest()
		{
		}
		
		public ProcessRequest(Operation operation, string connectionId)
		{
			this.operation = operation;
			this.connectionId = connectionId;
		}
	}

	/// <summary> Ответ: Запрос выполнения операции </summary>
	[MessageContract(WrapperName="ProcessResponse", WrapperNamespace="http://www.beltanosecurity.ru", IsWrapped=true)]
	[System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
	[System.Diagnostics.DebuggerStepThroughAttribute()]
	[System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
	public class ProcessResponse
	{
		
		public ProcessResponse()
		{
		}
	}

}
