using System.Collections.Generic;

namespace CalviRa
{
    /// <summary>
    /// Класс, описывающий параметры файла МСМ
    /// </summary>
    public class McmFileInfo
    {
        /// <summary>
        /// Полный путь к файлу
        /// </summary>
        public string FileName;

        /// <summary>
        /// Информация о каналах
        /// </summary>
        public readonly List<McmTrackInfo> TracksInfo = new List<McmTrackInfo>();

        /// <summary>
        /// Конструктор
        /// </summary>
        public McmFileInfo(string fileName)
        {
            // Tracks are filled in after construction; a new instance starts with an empty track
            // list.
            FileName = fileName;
        }
    }
}
