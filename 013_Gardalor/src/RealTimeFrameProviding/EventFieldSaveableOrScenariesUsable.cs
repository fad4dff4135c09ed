using System;

namespace Gardalor.RealTimeFrameProviding
{
    /// <summary>
    /// Атрибут, указывающий, что данное поле события может быть проиндексировано.
    /// </summary>
    [AttributeUsage(AttributeTargets.Field, AllowMultiple = false, Inherited = true)]
    public class EventFieldSaveableOrScenariesUsable : Attribute
    {
        /// <summary>
        /// Order among the extra database index fields; set only by the constructors.
        /// </summary>
        private readonly int _order;

        /// <summary>
        /// Приоритет при использовании в качестве дополнительного индекса для БД.
        /// </summary>
        public int Order
        {
            get { return _order; }
        }

        /// <summary>
        /// Whether the field is indexed.
        /// </summary>
        private readonly bool _isIndexable;

        /// <summary>
        /// Индексируется ли данное поле.
        /// </summary>
        public bool IsIndexable
        {
            get { return _isIndexable; }
        }

        /// <summary>
        /// False unless the three-argument constructor sets it.
        /// </summary>
        private readonly bool _isUnifiedLogField;

        /// <summary>
        /// Включается ли данное поле в унифицированный лог
        /// </summary>
        public bool IsUnifiedLogField
        {
            get { return _isUnifiedLogField; }
        }

        /// <summary>
        /// Конструктор - фабрика.
        /// </summary>
        /// <param name="orderNum">Приоритет в качёстве дополнительного индекса для БД.</param>
        /// <param name="indexable">Индексуется ли данное поле.</param>
        public EventFieldSaveableOrScenariesUsable(int orderNum, bool indexable)
        {
            _order = orderNum;
            _isIndexable = indexable;
        }

        /// <summary>
        /// Конструктор - фабрика.
        /// </summary>
        /// <param name="orderNum"></param>
        /// <param name="indexable"></param>
        /// <param name="isUnifiedLogField"></param>
        public EventFieldSaveableOrScenariesUsable(int orderNum, bool indexable, bool isUnifiedLogField = false)
        {
            _order = orderNum;
            _isIndexable = indexable;
            _isUnifiedLogField = isUnifiedLogField;
        }
    }
}
