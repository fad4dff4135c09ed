using System;

namespace Gardalor
{
    /// <summary>
    /// Менеджер транзакций работы с файлами
    /// </summary>
    public interface IFileTransactionManager
    {
        /// <summary>
        /// Запись файла внутри транзакции
        /// </summary>
        /// <param name="fileToWrite">Имя файла  куда писать данные</param>
        /// <param name="bytesToWrite">Данные, которые нужно писать</param>
        /// <returns>res=true если все правильно записалось</returns>
        Boolean WriteWithTransaction(String fileToWrite, Byte[] bytesToWrite);

        /// <summary>
        /// Проверить, есть ли уже файл
        /// </summary>
        /// <param name="filePath">Путь к проверяемому файлу</param>
        /// <returns>Истина, если он уже есть</returns>
        bool IsFileExists(String filePath);

        /// <summary>
        /// Функция прочтения из файла массива байтов
        /// </summary>
        /// <param name="fileToWrite">Путь к читаемому файлу</param>
        /// <returns>Прочитанные байты</returns>
        Byte[] ReadWithTransaction(String fileToWrite);
    }
}
