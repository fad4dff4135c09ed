using System;

namespace Basic.Deprecated.SharedPlace
{

    /// <summary>
    /// Типы полей по которым в словаре SharedPlace формируется уникальный ключ.
    /// (битовое объединение типов может использоваться для формирования ключа по
    /// нескольким признакам)
    /// </summary>
    [Obsolete("Устарело от 01.10.2014. Следует использовать SubStream для расшаривания ресурсов между различными контроллерами и другими сущностями", false)]
    public enum SharedDictionaryKeyFieldType
    {
        /// <summary>
        /// Номер канала видеоинформации
        /// </summary>
        ChannelId = 0x1,

        /// <summary>
        /// Тип потока видеоинформации
        /// </summary>
        StreamType = 0x2,

        /// <summary>
        /// Хэш адреса получения видеоинформации
        /// </summary>
        AdressHash = 0x4,
    }
}
