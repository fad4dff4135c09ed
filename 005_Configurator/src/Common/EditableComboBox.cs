using System.Windows.Controls;

namespace Configurator
{
    /// <summary>
    /// A combo box whose text can be typed (the older camera editor's brand and model boxes), with the caret of its
    /// text part, which the editor keeps while it changes the box's tooltip.
    /// </summary>
    public class EditableComboBox : ComboBox
    {
        private TextBox EditableTextBox
        {
            get { return GetTemplateChild("PART_EditableTextBox") as TextBox; }
        }

        /// <summary>The caret's place in the typed text (0 before the template is applied).</summary>
        public int CaretIndex
        {
            get
            {
                var textBox = EditableTextBox;
                return textBox == null ? 0 : textBox.CaretIndex;
            }
            set
            {
                var textBox = EditableTextBox;
                if (textBox != null)
                    textBox.CaretIndex = value;
            }
        }
    }
}
