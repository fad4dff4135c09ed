using System.CodeDom.Compiler;
using System.Runtime.Serialization;
using System.Xml.Serialization;

namespace SyteLin.BeltaNo.DAL.Entities.Entity.UserPass
{
    /// <summary>Тип заполнения фона на пропуске: ничем, цвет или картинка.</summary>
    [GeneratedCode("System.Runtime.Serialization", "4.0.0.0")]
    [DataContract(Name = "PassBackgroundType", Namespace = "http://schemas.datacontract.org/2004/07/SyteLin.BeltaNo.DAL.Entities.Entity.UserPass")]
    public enum PassBackgroundType : byte
    {
        /// <summary>Пустое значение.</summary>
        [EnumMember] None = 0,
        /// <summary>Цвет.</summary>
        [EnumMember] Color = 1,
        /// <summary>Картинка.</summary>
        [EnumMember] Image = 2,
    }
}
