using System.CodeDom.Compiler;
using System.Runtime.Serialization;
using System.Xml.Serialization;

namespace SyteLin.BeltaNo.DAL.Entities.Entity.Workplace
{
    /// <summary>
    /// Модули системы.<br />
    /// Содержит весь перечень модулей системы.
    /// </summary>
    [GeneratedCode("System.Runtime.Serialization", "4.0.0.0")]
    [DataContract(Name = "WorkplaceModuleType", Namespace = "http://schemas.datacontract.org/2004/07/SyteLin.BeltaNo.DAL.Entities.Entity.Workplace")]
    public enum WorkplaceModuleType
    {
        /// <summary>Конфигуратор оборудования.</summary>
        [EnumMember] EquipmentConfigurator = 0,
        /// <summary>Конфигуратор СКУД.</summary>
        [EnumMember] AcsConfigurator = 1,
        /// <summary>Конфигуратор АРМ.</summary>
        [EnumMember] WorkstationConfigurator = 2,
        /// <summary>Конфигуратор системы.</summary>
        [EnumMember] SystemConfigurator = 3,
        /// <summary>Карты.</summary>
        [EnumMember] Maps = 4,
        /// <summary>Отчеты.</summary>
        [EnumMember] Reports = 5,
        /// <summary>Фотоидентификация.</summary>
        [EnumMember] PhotoIdentification = 6,
        /// <summary>Статистика.</summary>
        [EnumMember] Statistics = 7,
        /// <summary>Табло Посетителей.</summary>
        [EnumMember] VisitorsScoreboard = 8,
        /// <summary>Администратор.</summary>
        [EnumMember] Administrator = 9,
        /// <summary>Руководитель.</summary>
        [EnumMember] Leader = 10,
        /// <summary>Сотрудник.</summary>
        [EnumMember] Employee = 11,
        /// <summary>Панель дистанционного управления.</summary>
        [EnumMember] RemoteTerminal = 12,
    }
}
