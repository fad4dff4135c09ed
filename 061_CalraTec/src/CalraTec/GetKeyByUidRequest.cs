using System.CodeDom.Compiler;
using System.Diagnostics;
using System.Xml.Serialization;
using System.ServiceModel;
using System.ComponentModel;

namespace CalraTec
{
	[MessageContract(WrapperName = "GetKeyByUid", WrapperNamespace = "http://www.beltanosecurity.ru", IsWrapped = true)]
	[DebuggerStepThrough]
	[EditorBrowsable(EditorBrowsableState.Advanced)]
	[GeneratedCode("System.ServiceModel", "4.0.0.0")]
	public class GetKeyByUidRequest
	{
		[MessageBodyMember(Namespace = "http://www.beltanosecurity.ru", Order = 0)]
		[XmlElement(IsNullable = true)]
		public string uid;

		public GetKeyByUidRequest()
		{
		}

		public GetKeyByUidRequest(string uid)
		{
			this.uid = uid;
		}
	}
}
