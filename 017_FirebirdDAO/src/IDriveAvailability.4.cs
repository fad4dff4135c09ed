/// <summary>
/// Marks drives by Guid as available or unavailable and answers availability, with an optional
/// extra check.
/// </summary>
internal interface IDriveAvailability
{
	bool IsDriveAvailable(System.Guid drive, bool needAdditionalCheck);

	void SetDriveAsUnavailable(System.Guid drive);

	void SetDriveAsAvailable(System.Guid drive);
}
