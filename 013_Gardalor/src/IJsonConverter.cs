namespace Gardalor
{
    /// <summary>
    /// Конвертер JSON
    /// </summary>
    public interface IJsonConverter
    {
        /// <summary>
        /// Десериализует JSON строку в объект
        /// </summary>
        /// <typeparam name="T">Каст объекта в нужный формат</typeparam>
        /// <param name="json">JSON для десериализации</param>
        /// <returns>Возвращает объект типа T</returns>
        T DeserializeObj<T>(string json);

        /// <summary>
        /// Сериализует объект в JSON
        /// </summary>
        /// <param name="obj">Сериализуемый объект</param>
        /// <returns>JSON строка из объекта</returns>
        string SerializeObj(object obj);
    }
}
