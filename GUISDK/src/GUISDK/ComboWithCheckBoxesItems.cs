using System.Collections.ObjectModel;

namespace GUISDK
{
    /// <summary>The lines of a combo box with check boxes.</summary>
    public class ComboWithCheckBoxesItems<T> : ObservableCollection<T>
    {
    }

    /// <summary>Lines that are plain <see cref="ComboWithCheckBoxesItem"/>s.</summary>
    public class ComboWithCheckBoxesItems : ComboWithCheckBoxesItems<ComboWithCheckBoxesItem>
    {
    }
}
