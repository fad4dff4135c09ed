using Gardalor.IpDevices.IO;


namespace Gardalor.RealTimeFrameProviding
{
    /// <summary>
    /// Базовый класс для рав команд, работающиех с цифровыми выходами
    /// </summary>
    public abstract class RawDigitalOutputsCommand : RawCameraCommand
    { }

    /// <summary>
    /// Управление состоянием цифрового выхода
    /// </summary>
    public class RawSetDigitalOutputCommand : RawDigitalOutputsCommand
    {
        /// <summary>
        /// Идентификатор порта
        /// </summary>
        public int PortId
        {
            // Port number as the device expects it; it is not range-checked.
            get;
            set;
        }

        /// <summary>
        /// Устанавливаемое значение
        /// </summary>
        public int Value
        {
            // Value to write to the output; its meaning depends on the device.
            get;
            set;
        }

        public RawSetDigitalOutputCommand(int portId, int value)
        {
            PortId = portId;
            Value = value;
        }
    }

    /// <summary>
    /// Управление состоянием цифрового выхода
    /// </summary>
    public class RawSetDigitalPulsesCommand: RawDigitalOutputsCommand
    {
        /// <summary>
        /// Идентификатор порта
        /// </summary>
        public int PortId
        {
            get;
            set;
        }

        /// <summary>
        /// Устанавливаемое значение
        /// </summary>
        public DigitalImpulse[] Pulses
        {
            // The caller's array is kept by reference and not copied.
            get;
            set;
        }

        public RawSetDigitalPulsesCommand(int portId, DigitalImpulse[] pulses)
        {
            PortId = portId;
            Pulses = pulses;
        }
    }
}
