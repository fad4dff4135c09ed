using System;

namespace Gardalor
{
    /// <summary>
    /// Атрибут, помечающий реализации плагинов, которые необходимо зарегистрировать
    /// </summary>
    [AttributeUsage(AttributeTargets.Class, AllowMultiple = false, Inherited = false)]
    public class RegisterPluginAttribute : Attribute
    {
        /// <summary>
        /// Отличительный (дистинктный) интерфейс, который данная реализация плагина поддерживает.
        /// По этому дистинктному интерфейсу будет происходить поиск и создание данной реализации плагина.
        /// В случае, если дистинктный интерфейс не определен, будет использоваться GetType().
        /// </summary>
        public Type DistinctInterface { get; set; }

        /// <summary>
        /// В случае, если в системе регистрируются несколько реализаций с одинаковым дистинктным интерфейсом,
        /// будет возникать ошибка, если среди этих реализаций два или более не помечено как Override, но
        /// есть хотя бы одна, которая имеет Override = true. Данная проверка проводится по равенству типов
        /// интерфейса и реализации.
        /// </summary>
        public bool Override { get; set; }
        
        /// <summary>
        /// Если true - реализация плагина будет создана до начала работы приложения, иначе - при первом обращении.
        /// </summary>
        public bool CreateNow { get { return _createNow; }
            // The backing field starts true, so a plugin is created before the application starts
            // unless CreateNow is set to false.
            set { _createNow = value; } }

        /// <summary>
        /// Предикат условия, когда данный плагин нужно регистрировать.
        /// </summary>
        public Func<bool> Selector { get; set; }

        /// <summary>
        /// Нужно ли создавать дополнительно сразу же
        /// </summary>
        private bool _createNow = true;
    }
}
