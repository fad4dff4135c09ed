/// <summary>
/// Exposes a cleanup that callers start with RunCleanup.
/// </summary>
internal interface ICleanupTask
    { // Методы
        void RunCleanup();
    }
