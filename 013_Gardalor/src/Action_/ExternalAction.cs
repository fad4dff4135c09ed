using System;
using Gardalor.Action_;
using Gardalor.Config;
using Gardalor.RealTimeFrameProviding;

namespace Gardalor.Action_
{
    /// <summary>
    /// Абстрактный класс с поведением <see cref="Gardalor.Action_.IAction"/>, который необходимо использовать, чтобы реализовать
    /// действие
    /// </summary>
    [Serializable]
    public abstract class ExternalAction : IAction
    {
        /// <summary>
        /// Host objects and delegates are excluded from serialization. After deserialization they
        /// are null until Initialize is called again and the delegates are set again.
        /// </summary>
        [NonSerialized]
        protected IActionHost ActionHost;

        [NonSerialized]
        public ExecuteCommandDelegate ExecuteCommand;

        [NonSerialized]
        public GenerateEventDelegate GenerateEvent;

        /// <summary>
        /// True, если все параметры задействованны в выполнении действия и могут выполняться.
        /// </summary>
        public abstract bool IsConfigurated { get; }

        /// <summary>
        /// текст-добавка к Тип_Действия такого типа:
        /// Send Alert - IP mail adress 
        /// </summary>
        public abstract string Description { get; }

        /// <summary>
        /// Выполняет действие, указанное в <see cref="Gardalor.Action_.ExternalAction"/>
        /// </summary>
        /// <param name="rawEvent">Если использовать, то здесь будет ивент, вызвавший данное событие. 
        /// Атрибут  <see cref="Gardalor.Action_.ActionNeedsEventArgument"/> влияет на его использование</param>
        public abstract void Run(RawEvent rawEvent);

        /// <summary>
        /// Overrides should call this base method, or ActionHost stays null.
        /// </summary>
        public virtual void Initialize(IActionHost host)
        {
            ActionHost = host;
        }

        /// <summary>
        /// Признак независимости действия от канала
        /// </summary>
        public virtual bool IsChannelIndependent
        {
            // By default every action is treated as independent of the channel; override this to
            // tie the action to a channel.
            get { return true; }
        }
    }
}
