using System.Runtime.CompilerServices;

namespace Basic.Device.Alarm
{
    /// <summary>
    /// Представляет тип портов дискретного ввода/вывода
    /// </summary>
    public enum DigitalPortType
    {
        /// <summary>
        /// Порт дискретного ввода
        /// </summary>
        Input,
        /// <summary>
        /// Порт дискретного вывода
        /// </summary>
        Output,
    }
}
