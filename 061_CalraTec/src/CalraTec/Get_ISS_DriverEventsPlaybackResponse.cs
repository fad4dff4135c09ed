using System.CodeDom.Compiler;
using System.Diagnostics;
using System.Xml.Serialization;
using System.ServiceModel;
using System.ComponentModel;

namespace CalraTec
{
	[MessageContract(WrapperName = "Get_ISS_DriverEventsPlaybackResponse", WrapperNamespace = "http://www.beltanosecurity.ru", IsWrapped = true)]
	[DebuggerStepThrough]
	[EditorBrowsable(EditorBrowsableState.Advanced)]
	[GeneratedCode("System.ServiceModel", "4.0.0.0")]
	public class Get_ISS_DriverEventsPlaybackResponse
	{
		[MessageBodyMember(Order = 0, Namespace = "http://www.beltanosecurity.ru")]
		[XmlArray(IsNullable = true)]
		[XmlArrayItem(Namespace = "http://schemas.datacontract.org/2004/07/SyteLin.BeltaNo.DAL.Entities.Entity.ISS")]
		public ISS_DriverEventPlaybackSlimInfo[] Get_ISS_DriverEventsPlaybackResult;

		public Get_ISS_DriverEventsPlaybackResponse()
		{
		}

		public Get_ISS_DriverEventsPlaybackResponse(ISS_DriverEventPlaybackSlimInfo[] Get_ISS_DriverEventsPlaybackResult)
		{
			this.Get_ISS_DriverEventsPlaybackResult = Get_ISS_DriverEventsPlaybackResult;
		}
	}
}
