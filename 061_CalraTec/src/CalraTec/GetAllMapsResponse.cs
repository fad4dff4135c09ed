using SyteLin.BeltaNo.DAL.Entities.Entity.Workplace.MapsWorkplace;
using System.CodeDom.Compiler;
using System.Diagnostics;
using System.Xml.Serialization;
using System.ServiceModel;
using System.ComponentModel;

namespace CalraTec
{
	[MessageContract(WrapperName = "GetAllMapsResponse", WrapperNamespace = "http://www.beltanosecurity.ru", IsWrapped = true)]
	[DebuggerStepThrough]
	[EditorBrowsable(EditorBrowsableState.Advanced)]
	[GeneratedCode("System.ServiceModel", "4.0.0.0")]
	public class GetAllMapsResponse
	{
		[MessageBodyMember(Order = 0, Namespace = "http://www.beltanosecurity.ru")]
		[XmlArray(IsNullable = true)]
		[XmlArrayItem(Namespace = "http://schemas.datacontract.org/2004/07/SyteLin.BeltaNo.DAL.Entities.Entity.Workplace.MapsWorkplace")]
		public MapInfo[] GetAllMapsResult;

		public GetAllMapsResponse()
		{
		}

		public GetAllMapsResponse(MapInfo[] GetAllMapsResult)
		{
			this.GetAllMapsResult = GetAllMapsResult;
		}
	}
}
