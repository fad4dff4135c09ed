using System.Windows.Controls;

namespace GUISDK.Controls
{
    /// <summary>
    /// A strip of previews to pick from: the heat-map report lists its channels in it and shows the one picked.
    /// </summary>
    public class PreviewPanel : ListBox
    {
    }
}
