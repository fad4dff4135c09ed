using System.IO;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;

namespace Configurator
{
    /// <summary>A read-only RTF text (the older camera editor shows the camera connection help in it).</summary>
    internal class RtfInfo : UserControl
    {
        public RtfInfo(Stream rtf)
        {
            var box = new RichTextBox { IsReadOnly = true, VerticalScrollBarVisibility = ScrollBarVisibility.Auto, MaxHeight = 600, MaxWidth = 800 };
            new TextRange(box.Document.ContentStart, box.Document.ContentEnd).Load(rtf, DataFormats.Rtf);
            Content = box;
        }
    }
}
