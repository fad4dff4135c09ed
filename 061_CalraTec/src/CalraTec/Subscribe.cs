using System.Xml;
using System.Xml.Schema;
using System.Diagnostics;
using System.ServiceModel;
using System.Xml.Serialization;

namespace CalraTec
{
	/// <summary> Получить Нотификацию подключения </summary> 
	[MessageContract(WrapperName="GetNotification", WrapperNamespace="http://www.beltanosecurity.ru", IsWrapped=true)]
	[System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
	[System.Diagnostics.DebuggerStepThroughAttribute()]
	[System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
	public class GetNotificationRequest
	{
		
		[System.ServiceModel.MessageBodyMemberAttribute(Namespace="http://www.beltanosecurity.ru", Order=0)]
		public string connectionId;
		
		public GetNotificationRequest()
		{
		}
		
		public GetNotificationRequest(string connectionId)
		{
			this.connectionId = connectionId;
		}
	}

	/// <summary> Ответ: Получить Нотификацию подключения </summary>
	[MessageContract(WrapperName="GetNotificationResponse", WrapperNamespace="http://www.beltanosecurity.ru", IsWrapped=true)]
	[System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
	[System.Diagnostics.DebuggerStepThroughAttribute()]
	[System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
	public class GetNotificationResponse
	{
		
		[System.ServiceModel.MessageBodyMemberAttribute(Namespace="http://www.beltanosecurity.ru", Order=0)]
		[System.Xml.Serialization.XmlElementAttribute(IsNullable=true)]
		public NotificationInfo GetNotificationResult;
		
		public GetNotificationResponse()
		{
		}
		
		public GetNotificationResponse(NotificationInfo GetNotificationResult)
		{
			this.GetNotificationResult = GetNotificationResult;
		}
	}
	
	
}
