using System;

internal interface IDriveAvailabilityChecker
{ // Методы
    /// <summary>
    /// The second argument asks for an extra check beyond the stored availability flag.
    /// </summary>
    bool IsDriveAvailable(Guid drive, bool needAdditionalCheck); // Метод проверки доступности драйва
    void SetDriveAsUnavailable(Guid drive); // Метод установки драйва как недоступного для записи
    void SetDriveAsAvailable(Guid drive); // Метод установки драйва как доступного для записи
}
