using System.CodeDom.Compiler;
using System.Diagnostics;
using System.Xml.Serialization;
using System.ServiceModel;
using System.ComponentModel;

namespace CalraTec
{
	[MessageContract(WrapperName = "GetMapImageResponse", WrapperNamespace = "http://www.beltanosecurity.ru", IsWrapped = true)]
	[DebuggerStepThrough]
	[EditorBrowsable(EditorBrowsableState.Advanced)]
	[GeneratedCode("System.ServiceModel", "4.0.0.0")]
	public class GetMapImageResponse
	{
		[MessageBodyMember(Order = 0, Namespace = "http://www.beltanosecurity.ru")]
		[XmlElement(DataType = "base64Binary", IsNullable = true)]
		public byte[] GetMapImageResult;

		public GetMapImageResponse()
		{
		}

		public GetMapImageResponse(byte[] GetMapImageResult)
		{
			this.GetMapImageResult = GetMapImageResult;
		}
	}
}
