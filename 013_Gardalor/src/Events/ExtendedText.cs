/*
 * Pairs text fragments with a TextType and joins them into one event description. The string
 * constructor wraps its text as a single Common part.
 */
using System;
using System.Collections.Generic;

namespace Gardalor.Events
{
    public class ExtendedText
    {
        public string Text { get; private set; }
        public TextType Type { get; private set; }

        public ExtendedText(string text, TextType type)
        {
            Text = text;
            Type = type;
        }
    }


    public class EventTextDescription
    {
        public List<ExtendedText> DescriptionParts { get; private set; }
        public string FullDescription { get; private set; }

        public EventTextDescription(List<ExtendedText> descriptionParts)
        {
            DescriptionParts = descriptionParts;
            FullDescription = string.Empty;
            // FullDescription is built once here by concatenating each part's Text in list order,
            // so parts added to the list later do not change it.
            foreach (var descriptionPart in descriptionParts)
            {
                FullDescription += descriptionPart.Text;
            }
        }

        public EventTextDescription(string description) : this(new List<ExtendedText> 
        { new ExtendedText(description, TextType.Common) }) { }

    }
}
