/// <summary>
/// Setters for the archive root path and the temporary path.
/// </summary>
internal interface IArchiveLocation
    { // Методы
        void SetRootPath(string p0);
        void SetTempPath(string p0);
    }
