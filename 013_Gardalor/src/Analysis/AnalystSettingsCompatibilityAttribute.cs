using System;

namespace Gardalor.Analysis
{
    /// <summary>
    /// Атрибут совместимости настроек аналитика
    /// </summary>
    [AttributeUsage(AttributeTargets.Class)]
    public class AnalystSettingsCompatibilityAttribute : Attribute
    {
        /// <summary>
        /// Десериализует настройки из буфера
        /// </summary>
        public virtual object DeserializeSettings(byte[] buffer)
        {
            // Returns null unless a derived attribute overrides it with real decoding.
            return null;
        }
    }
}
