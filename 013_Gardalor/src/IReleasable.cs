namespace Gardalor
{
    /// <summary>
    /// Интерфейс "резиновых" объектов умеющих отслеживать
    /// количество объектов котоыре пользуются или хранят их.
    /// </summary>
    public interface IReleasable
    {
        /// <summary>
        /// Добавить число потребителей объекта.
        /// </summary>
        /// <param name="cnt"> Число потребителей. </param>
        void AddConsumers(int cnt);
        /// <summary>
        /// Удалить потребителя объекта.
        /// </summary>
        /// <param name="cnt"> Число потребителей.</param>
        void DelConsumers(int cnt);
    }
}
