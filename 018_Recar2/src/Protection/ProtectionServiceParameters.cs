/*
 * Settings read once by the ProtectionService constructor; a null LicenseFileLocation uses the
 * default directory, and DelayInitialization leaves calling Initialize to the caller.
 */
namespace Recar2.Protection
{
	/// <summary>
	/// Параметры для инициализации <see cref="ProtectionService"/>
	/// </summary>
	internal sealed class ProtectionServiceParameters
	{
		public ProgramKind ProgramKind { get; set; }
		public bool AllowRemoteDongles { get; set; }
		public IProtectionActivateController ProtectionActivateController { get; set; }
		public bool DelayInitialization { get; set; }
		public string LicenseFileLocation { get; set; }
	}
}
