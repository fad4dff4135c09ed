using System;

namespace Gardalor.Action_
{
    /// <summary>
    /// <para>
    /// Маркер класса <see cref="Gardalor.Action_.ExternalAction"/> или <see cref="Gardalor.Action_.IAction"/> для отображения его имени в клиенте.
    /// В клиенте будет отображено то значение, которое было сохранено в значении аттрибута
    /// </para>
    /// </summary>
    public class ActionGUIName : Attribute
    {
        /// <summary>
        /// The client displays this attribute value as the action's name.
        /// </summary>
        private string svalue = null;
        public string Value {
            get { return svalue; }
            set { svalue = value; }
        }
        public ActionGUIName(string value)
        {
            this.svalue = value;
        }
    }

    /// <summary>
    /// Takes the same value as its base and differs only in type, so code that checks attribute
    /// types can tell the two apart.
    /// </summary>
    public class ActionGUILocalizedName : ActionGUIName
    {
        public ActionGUILocalizedName(string value) : base(value) { }
    }

    /// <summary>
    /// Атрибут, устанавливаемый исключительно для обработчика действия - <see cref="Gardalor.Action_.ExternalAction"/> классов.
    /// В свойства делегата, который вызывает клиент передаются ивенты, чтобы получить информацию о событии
    /// </summary>
    public class ActionNeedsEventArgument : Attribute
    {
        /// <summary>
        /// A marker with no data; only its presence on the class matters.
        /// </summary>
        public ActionNeedsEventArgument()
        {
        }
    }

    /// <summary>
    /// Атрибут, устанавливаемый исключительно для обработчика действия - <see cref="Gardalor.Action_.ExternalAction"/> классов.
    /// Задает цель выполнения действия
    /// </summary>
    public class ActionTargetHost : Attribute
    {
        public ActionTarget Target;

        /// <summary>
        /// Stores where the action should be executed.
        /// </summary>
        public ActionTargetHost(ActionTarget target)
        {
            this.Target = target;
        }
    }

    /// <summary>
    /// Атрибут, устанавливаемый исключительно для обработчика действия - <see cref="Gardalor.Action_.ExternalAction"/> классов.
    /// Помечает действие, не используемое в сценариях
    /// </summary>
    public class ActionNotUsedInScenarios : Attribute
    {
        /// <summary>
        /// A marker with no data. Its presence excludes the action from scenarios.
        /// </summary>
        public ActionNotUsedInScenarios()
        {
        }
    }
}
