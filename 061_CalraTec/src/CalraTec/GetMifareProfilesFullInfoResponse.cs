using System.CodeDom.Compiler;
using System.Diagnostics;
using System.Xml.Serialization;
using System.ServiceModel;
using System.ComponentModel;

namespace CalraTec
{
	[MessageContract(WrapperName = "GetMifareProfilesFullInfoResponse", WrapperNamespace = "http://www.beltanosecurity.ru", IsWrapped = true)]
	[DebuggerStepThrough]
	[EditorBrowsable(EditorBrowsableState.Advanced)]
	[GeneratedCode("System.ServiceModel", "4.0.0.0")]
	public class GetMifareProfilesFullInfoResponse
	{
		[MessageBodyMember(Order = 0, Namespace = "http://www.beltanosecurity.ru")]
		[XmlElement(IsNullable = true)]
		public MifareProfileFullInfo GetMifareProfilesFullInfoResult;

		public GetMifareProfilesFullInfoResponse()
		{
		}

		public GetMifareProfilesFullInfoResponse(MifareProfileFullInfo GetMifareProfilesFullInfoResult)
		{
			this.GetMifareProfilesFullInfoResult = GetMifareProfilesFullInfoResult;
		}
	}
}
