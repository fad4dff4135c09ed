using SyteLin.BeltaNo.DAL.Entities.Entity.Workplace.MapsWorkplace;
using System.CodeDom.Compiler;
using System.Diagnostics;
using System.Xml.Serialization;
using System.ServiceModel;
using System.ComponentModel;

namespace CalraTec
{
	[MessageContract(WrapperName = "GetMapByIdResponse", WrapperNamespace = "http://www.beltanosecurity.ru", IsWrapped = true)]
	[DebuggerStepThrough]
	[EditorBrowsable(EditorBrowsableState.Advanced)]
	[GeneratedCode("System.ServiceModel", "4.0.0.0")]
	public class GetMapByIdResponse
	{
		[MessageBodyMember(Order = 0, Namespace = "http://www.beltanosecurity.ru")]
		[XmlElement(IsNullable = true)]
		public MapInfo GetMapByIdResult;

		public GetMapByIdResponse()
		{
		}

		public GetMapByIdResponse(MapInfo GetMapByIdResult)
		{
			this.GetMapByIdResult = GetMapByIdResult;
		}
	}
}
