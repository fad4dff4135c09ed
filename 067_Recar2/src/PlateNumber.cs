using Dalledor.IPL.Primitives;
using Dalledor.Primitives;
using Dalledor.Verify;
using Recar2.Algorithms;

namespace Recar2
{
    /// <summary>
    /// Представляет распознанный номерной знак.
    /// </summary>
    public class PlateNumber
    {
        /// <summary>
        /// Конструктор результата распознавания номера.
        /// </summary>
        /// <param name="decision">Информация о распознанном номере.</param>
        internal PlateNumber(Decision decision)
        {
            // The decision is kept by reference, so every property reads its current state rather
            // than a snapshot.
            Argument.IsNotNull(decision, "decision");

            _decision = decision;
        }


        /// <summary>
        /// Получает текстовое значение распознанного номера транспортного средства.
        /// </summary>
        public string Text { get { return _decision.Plate.Number; } }


        /// <summary>
        /// Получает тип распознанного номера транспортного средства.
        /// </summary>
        public string NumberType { get { return _decision.Plate.Stencil ?? string.Empty; } }


        /// <summary>
        /// Получает ограничивающий распознанный номер прямоугольник в координатах кадра, в котором был обнаружен номер.
        /// </summary>
        public Rectangle Zone
        {
            get
            {
                // With no bounds, Rectangle.Empty is returned instead of throwing.
                var points = _decision.Plate.Bounds;
                return (points == null ? Rectangle.Empty : points.ToBoundedRectangle());
            }
        }


        /// <summary>
        /// Получает временную метку в формате «Число100НаносекундСПолночи1Января0001Года» (значение «0» указывает, что временная метка не определена).
        /// </summary>
        public System.DateTime BestFrameTimeStamp
        {
            // This reads BestFrame directly, so a decision without a best frame throws here.
            get { return _decision.BestFrame.TimeStamp; }
        }


        /// <summary>
        /// Достоверность распознанного номера транспортного средства.
        /// </summary>
        public double Reliability { get { return _decision.Confidence; } }


        /// <summary>
        /// Поставщик информации.
        /// </summary>
        protected readonly Decision _decision;


        #region overrided methods

        /// <summary>
        /// Возвращает системное текстовое представление номера транспортного средства.
        /// </summary>
        /// <returns>Текстовое представление номера транспортного средства.</returns>
        public override string ToString()
        {
            // Same as Text, which can be null when the plate has no number.
            return Text;
        }

        #endregion
    }
}
