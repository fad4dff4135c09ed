using System.Windows.Media;
using GUISDK.Helpers;

namespace GUISDK
{
    /// <summary>One line of a combo box with check boxes: its text, whether it is ticked, its background.</summary>
    public class ComboWithCheckBoxesItem : BaseViewModel
    {
        public ComboWithCheckBoxesItem(string title)
        {
            Title = title;
        }

        public string Title
        {
            get { return NotifyPropertyGet(() => Title); }
            set { NotifyPropertySet(() => Title, value); }
        }

        public bool IsSelected
        {
            get { return NotifyPropertyGet(() => IsSelected); }
            set { NotifyPropertySet(() => IsSelected, value); }
        }

        public Brush BackgroudColor
        {
            get { return NotifyPropertyGet(() => BackgroudColor); }
            set { NotifyPropertySet(() => BackgroudColor, value); }
        }
    }
}
