/*
 * Exposes the incoming and outgoing people counts as text, the counting variant and a warning
 * message as bindable properties, each read and written through the base view model's notify
 * helpers.
 */
using GUISDK.Helpers;

public class PeopleCountViewModel : BaseViewModel
{
    public string InPeopleCount
    {
        get { return NotifyPropertyGet(() => InPeopleCount); }
        set { NotifyPropertySet(() => InPeopleCount, value); }
    }

    public string OutPeopleCount
    {
        get { return NotifyPropertyGet(() => OutPeopleCount); }
        set { NotifyPropertySet(() => OutPeopleCount, value); }
    }

    public Gardalor.Analysis.TrackerNS.PeopleCountingVariant PeopleCountingVariant
    {
        get { return NotifyPropertyGet(() => PeopleCountingVariant); }
        set { NotifyPropertySet(() => PeopleCountingVariant, value); }
    }

    public string WarningText
    {
        get { return NotifyPropertyGet(() => WarningText); }
        set { NotifyPropertySet(() => WarningText, value); }
    }

    public PeopleCountViewModel()
    {
        // Both counts show a dash until real values are assigned.
        InPeopleCount = "-";
        OutPeopleCount = "-";
    }
}
