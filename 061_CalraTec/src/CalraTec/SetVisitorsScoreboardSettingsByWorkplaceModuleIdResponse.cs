using System.CodeDom.Compiler;
using System.Diagnostics;
using System.ServiceModel;
using System.ComponentModel;

namespace CalraTec
{
	[MessageContract(WrapperName = "SetVisitorsScoreboardSettingsByWorkplaceModuleIdResponse", WrapperNamespace = "http://www.beltanosecurity.ru", IsWrapped = true)]
	[DebuggerStepThrough]
	[EditorBrowsable(EditorBrowsableState.Advanced)]
	[GeneratedCode("System.ServiceModel", "4.0.0.0")]
	public class SetVisitorsScoreboardSettingsByWorkplaceModuleIdResponse
	{
		public SetVisitorsScoreboardSettingsByWorkplaceModuleIdResponse()
		{
		}
	}
}
