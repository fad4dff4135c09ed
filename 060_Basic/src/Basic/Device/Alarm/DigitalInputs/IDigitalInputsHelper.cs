/*
 * Contract for consuming raw digital-input alarm data and releasing resources.
 */
namespace Basic.Device.Alarm.DigitalInputs
{
    public interface IDigitalInputsHelper<TData>
    {
        void ProcessAlarmInData(TData rawAlarmInData);
        void FreeResources();
    }
}
