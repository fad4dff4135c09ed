namespace Gardalor.RealTimeFrameProviding
{
    /// <summary>
    /// Частота генерации событий определёная пользователем.
    /// Является резюмированной харктиристикой от частоты
    /// генерации события и частоты сохранения 
    /// события в архив.
    /// </summary>
    public enum EventGenerationFrequencyMode
    {
        /// <summary>
        /// High is 0, so it is the default value.
        /// </summary>
        High, 
        Middle,
        Low
    }
}
