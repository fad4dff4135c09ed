namespace Gardalor
{
    /// <summary>
    /// Defaults: a pool of 16777216 bytes, which is 16 MiB, and single buffers of 512*1024 = 524288
    /// bytes.
    /// </summary>
    public interface IPluginHostFabric
    {
        /// <summary> Создать менеджер управления памятью для байтов  </summary>
        /// <param name="maxBufferPoolSize">Максимальный размер байтового буфера, при превышения размер начинается высвобождение буфера в порядке последнего вызова.</param>
        /// <param name="maxBufferSize">Размер одного буфера. (Байты в буфере могут использоватся повторно) При выборе размера надо учитывать burst - кратковременное увеличение потока, т.к. при выделении памяти, в цикле будут отсеяны буфера, которые больше размера, должен оставаться запас. </param>
        IBytesMemoryManager CreateBytesMemoryManager(long maxBufferPoolSize = 16777216, int maxBufferSize = 512*1024);

        IFileTransactionManager CreateFileTransactionManager();
    }
}
