using System;
using JetBrains.Annotations;
using Dalledor.Imaging;
using Recar2.Algorithms;

namespace Recar2.Core
{
    /// <summary>Это событие для вызова модуля вывода. Наследуемся от EventArgs.</summary>
    public class RecognizedEventArgsVS : EventArgs
    {
        public DateTime TimeStamp { get; }

        public Decision Decision { get; }

        #region Constructors
        /// <summary>Конструктор события.</summary>
        /// <param name="decision">Номерной знак.</param>
        /// <param name="timeStamp"> Вермя начала распознавания (с учетом ограничения из-за движения). </param>
        public RecognizedEventArgsVS(Decision decision, DateTime timeStamp)
        {
            // Neither argument is checked, so Decision can be null.
            Decision = decision;
            TimeStamp = timeStamp;
        }
        #endregion
    }
}
