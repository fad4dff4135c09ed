using SyteLin.BeltaNo.DAL.Entities.Entity.ISS;
using System.CodeDom.Compiler;
using System.Diagnostics;
using System.Xml.Serialization;
using System.ServiceModel;
using System.ComponentModel;

namespace CalraTec
{
	[MessageContract(WrapperName = "GetISS_IIDK_SlavesResponse", WrapperNamespace = "http://www.beltanosecurity.ru", IsWrapped = true)]
	[DebuggerStepThrough]
	[EditorBrowsable(EditorBrowsableState.Advanced)]
	[GeneratedCode("System.ServiceModel", "4.0.0.0")]
	public class GetISS_IIDK_SlavesResponse
	{
		[MessageBodyMember(Order = 0, Namespace = "http://www.beltanosecurity.ru")]
		[XmlArray(IsNullable = true)]
		[XmlArrayItem(Namespace = "http://schemas.datacontract.org/2004/07/SyteLin.BeltaNo.DAL.Entities.Entity.ISS")]
		public ISS_Slave_SlimInfo[] GetISS_IIDK_SlavesResult;

		public GetISS_IIDK_SlavesResponse()
		{
		}

		public GetISS_IIDK_SlavesResponse(ISS_Slave_SlimInfo[] GetISS_IIDK_SlavesResult)
		{
			this.GetISS_IIDK_SlavesResult = GetISS_IIDK_SlavesResult;
		}
	}
}
