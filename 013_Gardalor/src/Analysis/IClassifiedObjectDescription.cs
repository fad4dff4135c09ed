using System.Collections.Generic;

namespace Gardalor.Analysis
{
    /// <summary>
    /// Classifier output for one frame.
    /// </summary>
    public interface IClassifiedObjects
    {
        /// <summary>
        /// Возвращает наибольшую из вероятностей найденных объектов
        /// </summary>
        double MaxClassifierWeight { get; }

        /// <summary>
        /// Возвращает найденные объекты, вероятность обнаружения которых больше accuracy
        /// </summary>
        IEnumerable<IClassifiedObjectDescription> Objexts { get; }
    }



    /// <summary>
    /// A motion object that also carries the classifier's confidence.
    /// </summary>
    public interface IClassifiedObjectDescription : IMotionObjectDescription
    {
        double ClassifierWeight { get; }
    }
}
