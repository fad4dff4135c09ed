using System.CodeDom.Compiler;
using System.Diagnostics;
using System.Xml.Serialization;
using System.ServiceModel;
using System.ComponentModel;

namespace CalraTec
{
	[MessageContract(WrapperName = "GetScreenCellCameraContentResponse", WrapperNamespace = "http://www.beltanosecurity.ru", IsWrapped = true)]
	[DebuggerStepThrough]
	[EditorBrowsable(EditorBrowsableState.Advanced)]
	[GeneratedCode("System.ServiceModel", "4.0.0.0")]
	public class GetScreenCellCameraContentResponse
	{
		[MessageBodyMember(Order = 0, Namespace = "http://www.beltanosecurity.ru")]
		[XmlElement(IsNullable = true)]
		public CellContentCameraInfo GetScreenCellCameraContentResult;

		public GetScreenCellCameraContentResponse()
		{
		}

		public GetScreenCellCameraContentResponse(CellContentCameraInfo GetScreenCellCameraContentResult)
		{
			this.GetScreenCellCameraContentResult = GetScreenCellCameraContentResult;
		}
	}
}
