/*
 * Pairs a HID usage page and usage with registration flags and a target window handle.
 */
using InputControllers.Dahua.RawInput;

internal struct RawInputDevice
{
	internal HidUsagePage UsagePage;

	internal HidUsage Usage;

	internal RawInputDeviceFlags Flags;

	internal nint TargetWindow;
}
