/// <summary>
/// The result is in bytes, computed for a context on a given drive storage.
/// </summary>
internal interface IFileSizeCalculator
    { // Метод
        long CalculateSize(SizeContext p0, IArchiveDriveStorage p1); // Метод вычисления размера в байтах
    }
