/*
 * Creates ProcessUnit objects, each built from the same init parameters object, which is given
 * once and must not be null.
 */
using Dalledor.Verify;
using Recar2.Core;

namespace Recar2.Core
{
    internal sealed class ProcessUnitFactory
    {
        private readonly ProcessUnitInitParameters _initParametes;

        /// <summary>
        /// Инициализирует новый экземпляр класса со значениями по умолчанию
        /// </summary>
        public ProcessUnitFactory(ProcessUnitInitParameters initParametes)
        {
            Argument.IsNotNull(initParametes, nameof(initParametes));
            _initParametes = initParametes;
        }

        /// <summary>
        /// Every call builds a new unit; nothing is cached.
        /// </summary>
        public ProcessUnit Create()
        {
            return new ProcessUnit(_initParametes);
        }
    }
}
