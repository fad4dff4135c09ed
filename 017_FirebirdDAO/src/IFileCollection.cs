using System;

/// <summary>
/// Keeps an ordered set of archive files, so next and previous are taken relative to a given file.
/// </summary>
internal interface IFileCollection
    {
        void Add(ArchiveFile p0); // Метод добавления файла
        void Remove(ArchiveFile p0); // Метод удаления файла
        ArchiveFile GetNext(ArchiveFile p0); // Метод получения следующего за файлом
        ArchiveFile GetPrevious(ArchiveFile p0); // Метод получения предыдущего файлу
        bool Contains(ArchiveFile p0); // Метод проверки наличия файла
        void SetSize(ArchiveFile p0, long p1); // Метод сохранения размера файла
        /// <summary>
        /// Looks up a time by drive id and returns false when the drive has none.
        /// </summary>
        bool TryGetTime(Guid p0, out DateTime p1); // Метод получения времени для драйва
    }
