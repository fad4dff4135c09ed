namespace Gardalor
{
    /// <summary>
    /// Возможности камеры по работе с цифровыми входами и выходами.
    /// </summary>
    public struct IOCapabilities
    {
        /// <summary>
        /// The counts set the valid range of port ids.
        /// </summary>
        public int InputsCount;
        public int OutputsCount;
        /// <summary>
        /// When this is false, the pulse overload of SetOutput may not be supported.
        /// </summary>
        public bool ImpulseModeSupports;
    }

    /// <summary>
    /// Контроллер цифровых входов и выходов камеры.
    /// </summary>
    public interface IDigitalOutputsController
    {
        /// <summary>
        /// Перезапустить контроллер.
        /// </summary>
        void Reinitialization();

        /// <summary>
        /// Освободить ресурсы внутренней реализации.
        /// </summary>
        void CleanUp();

        /// <summary>
        /// Получить возможности.
        /// </summary>
        /// <returns></returns>
        IOCapabilities GetCapabilities();

        /// <summary>
        /// Установить состояние релейного выхода.
        /// </summary>
        /// <param name="portId">Идентификатор выхода.</param>
        /// <param name="value">0 - выключен, другое значение - включен.</param>
        void SetOutput(int portId, int value);

        /// <summary>
        /// Установить импульсы для цифрового выхода.
        /// </summary>
        /// <param name="portId"> Идентификатор выхода. </param>
        /// <param name="pulses"> Последовательности импульсов. </param>
        void SetOutput(int portId, DigitalImpulse[] pulses);
    }
}
