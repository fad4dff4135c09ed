using Dalledor;
using Dalledor.AppServices;
using Dalledor.Storage;
using Dalledor.Verify;

namespace Recar2.Algorithms
{
    /// <summary>
    ///   Представляет параметры алгоритма.
    /// </summary>
    public class KnownPlatesAlgorithmParameters
    {
        /// <summary>
        ///   Возвращает максимальное количество позиций, на которое разрешается смещать символы номера.
        /// </summary>
        public int MaxShift { get; }

        /// <summary>
        ///   Возвращает минимальную степень схожести номеров до операции разрушения.
        /// </summary>
        public double MinSimilarity { get; }
        
        /// <summary>
        ///   Возвращает значения по умолчанию.
        /// </summary>
        public static KnownPlatesAlgorithmParameters Defaults { get; } = new KnownPlatesAlgorithmParameters(0.7, 0);
        
        /// <summary>
        ///   Возвращает сериализатор параметров.
        /// </summary>
        public static IParametersSerializer<KnownPlatesAlgorithmParameters> Serializer { get; } = new SerializerImpl();
    
        /// <summary>
        ///   Инициализирует новый экземпляр класса параметров алгоритма.
        /// </summary>
        /// <param name="minSimilarity">Минимальный процент схожести номеров до операции разрушения.</param>
        /// <param name="maxShift">Максимальное количество позиций, на которое разрешается смещать символы номера.</param>
        public KnownPlatesAlgorithmParameters(double minSimilarity, int maxShift)
        {
            // The value is stored as given; the 0..1 range applies only where the settings
            // metadata bounds it.
            MinSimilarity = minSimilarity;
            // The settings limit this to 0..3, but a value built here directly is not checked.
            MaxShift = maxShift;
        }
        
        /// <summary>
        /// Keys are the property names via nameof, so renaming a property changes the stored key
        /// and older saved values then load as defaults.
        /// </summary>
        private sealed class SerializerImpl : IParametersSerializer<KnownPlatesAlgorithmParameters>
        {
            public KnownPlatesAlgorithmParameters Load(IObjectStorageReader reader)
            {
                Argument.IsNotNull(reader, nameof(reader));
                // Each missing parameter falls back to its own default independently, so a
                // partially written storage still loads.
                return new KnownPlatesAlgorithmParameters(reader.TryReadParameter(nameof(MinSimilarity), Defaults.MinSimilarity), reader.TryReadParameter(nameof(MaxShift), Defaults.MaxShift));
            }

            public void Save(KnownPlatesAlgorithmParameters parameters, IObjectStorageWriter writer)
            {
                Argument.IsNotNull(parameters, nameof(parameters));
                Argument.IsNotNull(writer, nameof(writer));
                writer.WriteParameter(nameof(MinSimilarity), parameters.MinSimilarity);
                writer.WriteParameter(nameof(MaxShift), parameters.MaxShift);
            }
        }
    }
}
