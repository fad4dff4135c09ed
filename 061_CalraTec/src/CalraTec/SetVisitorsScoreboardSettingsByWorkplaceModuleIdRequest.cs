using System.CodeDom.Compiler;
using System.Diagnostics;
using System.Xml.Serialization;
using System.ServiceModel;
using System.ComponentModel;

namespace CalraTec
{
	[MessageContract(WrapperName = "SetVisitorsScoreboardSettingsByWorkplaceModuleId", WrapperNamespace = "http://www.beltanosecurity.ru", IsWrapped = true)]
	[DebuggerStepThrough]
	[EditorBrowsable(EditorBrowsableState.Advanced)]
	[GeneratedCode("System.ServiceModel", "4.0.0.0")]
	public class SetVisitorsScoreboardSettingsByWorkplaceModuleIdRequest
	{
		[MessageBodyMember(Namespace = "http://www.beltanosecurity.ru", Order = 0)]
		public string moduleId;

		[MessageBodyMember(Order = 1, Namespace = "http://www.beltanosecurity.ru")]
		[XmlElement(IsNullable = true)]
		public VisitorsScoreboardWorkplaceModuleSaveData saveData;

		public SetVisitorsScoreboardSettingsByWorkplaceModuleIdRequest()
		{
		}

		public SetVisitorsScoreboardSettingsByWorkplaceModuleIdRequest(string moduleId, VisitorsScoreboardWorkplaceModuleSaveData saveData)
		{
			this.moduleId = moduleId;
			this.saveData = saveData;
		}
	}
}
