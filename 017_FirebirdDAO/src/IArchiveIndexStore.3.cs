using System.Collections.Generic;

/// <summary>
/// TryLoad returns both the current index file and the list of all index files.
/// </summary>
internal interface IArchiveIndexStore
    { // Методы
        void Add(ArchiveIndex p0); // Метод добавления индекс-файла
        bool TryLoad(out ArchiveIndex p0, out List<ArchiveIndex> p1); // Метод получения индекс-файла и списка индекс-файлов
        void Remove(ArchiveIndex p0); // Метод удаления индекс-файла
    }
