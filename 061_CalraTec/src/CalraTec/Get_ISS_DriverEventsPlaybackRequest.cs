using System.CodeDom.Compiler;
using System.Diagnostics;
using System.ServiceModel;
using System.ComponentModel;

namespace CalraTec
{
	[MessageContract(WrapperName = "Get_ISS_DriverEventsPlayback", WrapperNamespace = "http://www.beltanosecurity.ru", IsWrapped = true)]
	[DebuggerStepThrough]
	[EditorBrowsable(EditorBrowsableState.Advanced)]
	[GeneratedCode("System.ServiceModel", "4.0.0.0")]
	public class Get_ISS_DriverEventsPlaybackRequest
	{
		[MessageBodyMember(Namespace = "http://www.beltanosecurity.ru", Order = 0)]
		public int driverId;

		public Get_ISS_DriverEventsPlaybackRequest()
		{
		}

		public Get_ISS_DriverEventsPlaybackRequest(int driverId)
		{
			this.driverId = driverId;
		}
	}
}
