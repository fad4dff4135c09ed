using System;
using System.Linq;

namespace PlateRecognition.Common
{
    /// <summary>
    /// Группа авто
    /// </summary>
    [Serializable]
    public class CarGroup : IEquatable<CarGroup>
    {
        /// <summary>
        /// Guid записи
        /// </summary>
        public Guid Id { get; set; }

        /// <summary>
        /// Имя группы
        /// </summary>
        public string Name { get; set; }

        /// <summary>
        /// Цвет
        /// </summary>
        public int Color { get; set; }

        /// <summary>
        /// Флаг перехвата. true - в случае совпадения транспорта из этой группы, в мобильном приложении Smart Security Client создаётся push-уведомление, сообщающие о перехвате. Заданное по умолчанию значение: false.
        /// </summary>
        public bool Intercept { get; set; }

        /// <summary>
        /// Флаг открытия шлагбаума. true - в случае совпадения транспорта из этой группы, нужно открыть шлагбаум так же, как если бы транспорт въехал через точку доступа, не входящую в группу. Заданное по умолчанию значение: false.
        /// </summary>
        public bool OpenBarrier { get; set; }

        /// <summary>
        /// .CTOR
        /// </summary>
        public CarGroup(Guid id, string name, int color, bool intercept = false, bool openBarrier = false)
        {
            Id = id;
            Name = name;
            Color = color;
            Intercept = intercept;
            OpenBarrier = openBarrier;
        }

        /// <summary>
        /// Проверка на эквивалентность с другим объектом
        /// </summary>
        /// <param name="other">Сравниваемый объект</param>
        public bool Equals(CarGroup other)
        {
            // Equality depends only on Id, so two groups with the same name but different Ids are
            // not equal.
            return other != null && Id == other.Id;
        }

        /// <summary>
        /// Проверка имени группы
        /// </summary>
        /// <param name="name">Проверяемое имя</param>
        public bool Like(string name)
        {
            // Null or empty on either side never matches, even when both are empty.
            if (String.IsNullOrEmpty(name) || String.IsNullOrEmpty(Name))
                return false;

            // Compares names ignoring all whitespace and letter case, so "vip  guests" matches
            // "VIP Guests".
            return name.Where(c => !Char.IsWhiteSpace(c)).Select(Char.ToUpperInvariant).SequenceEqual(Name.Where(c => !Char.IsWhiteSpace(c)).Select(Char.ToUpperInvariant));
        }
    }
}
