using System.CodeDom.Compiler;
using System.Diagnostics;
using System.ServiceModel;
using System.ComponentModel;

namespace CalraTec
{
	[MessageContract(WrapperName = "GetVisitorsScoreboardSettingsByWorkplaceModuleId", WrapperNamespace = "http://www.beltanosecurity.ru", IsWrapped = true)]
	[DebuggerStepThrough]
	[EditorBrowsable(EditorBrowsableState.Advanced)]
	[GeneratedCode("System.ServiceModel", "4.0.0.0")]
	public class GetVisitorsScoreboardSettingsByWorkplaceModuleIdRequest
	{
		[MessageBodyMember(Namespace = "http://www.beltanosecurity.ru", Order = 0)]
		public string moduleId;

		public GetVisitorsScoreboardSettingsByWorkplaceModuleIdRequest()
		{
		}

		public GetVisitorsScoreboardSettingsByWorkplaceModuleIdRequest(string moduleId)
		{
			this.moduleId = moduleId;
		}
	}
}
