/// <summary>
/// Media items are found and checked by their media description.
/// </summary>
internal interface IMediaCollection
    { // Методы
        int GetCount();	// Метод получения количества
        MediaItem GetItem(MediaDescription p0);
        bool Contains(MediaDescription p0);
    }
