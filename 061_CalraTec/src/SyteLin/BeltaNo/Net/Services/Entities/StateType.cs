using System.CodeDom.Compiler;
using System.Runtime.Serialization;
using System.Xml.Serialization;

namespace SyteLin.BeltaNo.Net.Services.Entities
{
    /// <summary>
    /// Определяет состояние устройства.<br />
    /// Содержит возможные статусы устройства.
    /// </summary>
    [GeneratedCode("System.Runtime.Serialization", "4.0.0.0")]
    [DataContract(Name = "StateType", Namespace = "http://schemas.datacontract.org/2004/07/SyteLin.BeltaNo.Net.Services.Entities")]
    public enum StateType
    {
        [EnumMember] New = 0,
        /// <summary>Устройство будет удалено.</summary>
        [EnumMember] Deleting = 1,
        [EnumMember] Modifying = 2,
        [EnumMember] ModifyingDeviceIdentificator = 3,
        [EnumMember] Unknown = 4,
    }
}
