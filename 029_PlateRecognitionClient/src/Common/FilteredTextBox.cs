/*
 * A TextBox that rejects typed text outside a character class chosen by its Type dependency
 * property. It does this by marking the preview text-input event handled.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using Gardalor.GUI;
using System.Windows.Input;

namespace PlateRecognition.Client.Common
{
    public class FilteredTextBox : TextBox
    {
        /// <summary>
        /// The default Any leaves input unfiltered, so the box acts as a plain TextBox until Type
        /// is set.
        /// </summary>
        public static readonly DependencyProperty TypeProperty =
            DependencyProperty.Register(
                "Type",
                typeof(FilteredTextBoxType),
                typeof(FilteredTextBox),
                new FrameworkPropertyMetadata(FilteredTextBoxType.Any));

        public FilteredTextBoxType Type
        {
            get => (FilteredTextBoxType)GetValue(TypeProperty);
            set => SetValue(TypeProperty, value);
        }

        protected override void OnPreviewTextInput(TextCompositionEventArgs e)
        {
            // The base handler runs first, and filtering only ever sets Handled to true.
            base.OnPreviewTextInput(e);

            if (Type == FilteredTextBoxType.Any)
            {
                return;
            }

            // Text composed of several characters (IME input, surrogate pairs) is checked one
            // character at a time.
            foreach (var c in e.Text)
            {
                switch (Type)
                {
                    case FilteredTextBoxType.Digits:
                        if (!char.IsDigit(c))
                        {
                            // Setting Handled cancels the whole composition, so one bad character
                            // rejects all of e.Text.
                            e.Handled = true;
                        }
                        break;
                    case FilteredTextBoxType.Letters:
                        if (!char.IsLetter(c))
                        {
                            e.Handled = true;
                        }
                        break;
                    case FilteredTextBoxType.Punctuation:
                        if (!char.IsPunctuation(c))
                        {
                            e.Handled = true;
                        }
                        break;
                    case FilteredTextBoxType.Symbol:
                        if (!char.IsSymbol(c))
                        {
                            e.Handled = true;
                        }
                        break;
                    case FilteredTextBoxType.Text:
                        // Text mode allows letters, digits, whitespace and the hyphen; for example
                        // "AB 12-3" passes but "AB_1" is rejected.
                        if (!char.IsDigit(c) && !char.IsLetter(c) && !char.IsWhiteSpace(c) && c != '-')
                        {
                            e.Handled = true;
                        }
                        break;
                }
            }
        }
    }
}
