namespace Gardalor
{
    /// <summary>
    /// Хранилище повторно используемых буферов.
    /// </summary>
    /// <typeparam name="T"> тип элементов буфера. </typeparam>
    public interface IReusableStorage<T>
    {
        /// <summary>
        /// Получить буфер из хранилища.
        /// </summary>
        /// <param name="size"> размер буфера. </param>
        /// <returns></returns>
        T[] AcquireData(int size);

        /// <summary>
        /// Вернуть буфер в хранилище.
        /// </summary>
        /// <param name="array"></param>
        void ReleaseData(T[] array);
    }
}
