using System;

namespace Gardalor.RealTimeFrameProviding
{
    /// <summary>
    /// Атрибут, указывающий на то, что в дереве событий должен быть тип и его дети,
    /// по типу событий находящихся под данным.
    /// </summary>
    [AttributeUsage(AttributeTargets.Class, AllowMultiple = false, Inherited = false)]
    public class EventTreePath : Attribute
    {
        /// <summary>
        /// Set once in the constructor; the array itself is handed out as is.
        /// </summary>
        private readonly string[] _subClassNames;

        /// <summary>
        /// Список описаний условий по которым потребуется разбивать текущее событие, это условие
        /// вставляется в имя родительского класс (см. пример).
        /// </summary>
        /// <example>EventVideoAnalyzerTrafficSubType.Number</example>
        public string[] SubClassNames { get
            {
                return _subClassNames;
            } }

        /// <summary>
        /// Фабрика для атрибута.
        /// </summary>
        /// <param name="subClassNames">Список </param>
        /// <example>EventVideoAnalyzerTrafficSubType.Number</example>
        public EventTreePath(params string[] subClassNames)
        {
            // With no arguments the list is empty, not null.
            _subClassNames = subClassNames;
        }
    }
}
