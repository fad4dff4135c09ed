// Stand-in for the browser plug-in runtime's MediaElement.SetSource(MediaStreamSource), which
// WPF's MediaElement lacks. WPF has no pipeline that decodes such a source, so the element only
// opens it and keeps it; no sample is asked for and nothing plays.
using System.Runtime.CompilerServices;
using System.Windows.Media;

namespace System.Windows.Controls
{
    public static class MediaElementExtensions
    {
        private static readonly ConditionalWeakTable<MediaElement, MediaStreamSource> Sources =
            new ConditionalWeakTable<MediaElement, MediaStreamSource>();

        public static void SetSource(this MediaElement element, MediaStreamSource source)
        {
            Sources.Remove(element);
            Sources.Add(element, source);
            source.Open();
        }
    }
}
