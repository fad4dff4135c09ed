namespace Basic.Device.Storage.SD
{
    /// <summary>
    /// Статус загрузки данных с сервера
    /// </summary>
    public enum DownloadStatus
    {
        /// <summary>
        /// Успешно считали данные
        /// </summary>
        Success,
        /// <summary>
        /// Успешно получили команду на окончание передачи
        /// </summary>
        NoMoreFiles
    }
}
