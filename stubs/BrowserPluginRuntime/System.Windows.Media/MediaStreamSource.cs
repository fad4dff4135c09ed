// Stand-in for the browser plug-in runtime's System.Windows.Media.MediaStreamSource, which WPF
// lacks: the base class of a custom media source. The plug-in's media pipeline calls the
// protected members and takes what the source reports; here the public "pipeline side"
// (Open, RequestSample, Seek, Close and the events) stands in for that pipeline.
using System.Collections.Generic;

namespace System.Windows.Media
{
    public abstract class MediaStreamSource
    {
        /// <summary>Milliseconds of audio the pipeline buffers ahead.</summary>
        protected int AudioBufferLength { get; set; }

        /// <summary>What the source reported when it opened.</summary>
        public IDictionary<MediaSourceAttributesKeys, string> MediaSourceAttributes { get; private set; }
        public IList<MediaStreamDescription> AvailableMediaStreams { get; private set; }

        public event EventHandler MediaOpened;
        public event EventHandler<MediaStreamSampleEventArgs> SampleCompleted;
        public event EventHandler<SeekCompletedEventArgs> SeekCompleted;

        protected abstract void OpenMediaAsync();
        protected abstract void SeekAsync(long seekToTime);
        protected abstract void GetSampleAsync(MediaStreamType mediaStreamType);
        protected abstract void SwitchMediaStreamAsync(MediaStreamDescription mediaStreamDescription);
        protected abstract void GetDiagnosticAsync(MediaStreamSourceDiagnosticKind diagnosticKind);
        protected abstract void CloseMedia();

        protected void ReportOpenMediaCompleted(IDictionary<MediaSourceAttributesKeys, string> mediaStreamAttributes,
                                                IEnumerable<MediaStreamDescription> availableMediaStreams)
        {
            MediaSourceAttributes = mediaStreamAttributes;
            AvailableMediaStreams = new List<MediaStreamDescription>(availableMediaStreams);
            MediaOpened?.Invoke(this, EventArgs.Empty);
        }

        protected void ReportGetSampleCompleted(MediaStreamSample mediaStreamSample)
        {
            SampleCompleted?.Invoke(this, new MediaStreamSampleEventArgs(mediaStreamSample));
        }

        protected void ReportSeekCompleted(long timeSeekedTo)
        {
            SeekCompleted?.Invoke(this, new SeekCompletedEventArgs(timeSeekedTo));
        }

        // Pipeline side.
        public void Open() { OpenMediaAsync(); }
        public void RequestSample(MediaStreamType mediaStreamType) { GetSampleAsync(mediaStreamType); }
        public void Seek(long seekToTime) { SeekAsync(seekToTime); }
        public void Close() { CloseMedia(); }
    }

    public class MediaStreamSampleEventArgs : EventArgs
    {
        public MediaStreamSampleEventArgs(MediaStreamSample sample) { Sample = sample; }
        public MediaStreamSample Sample { get; private set; }
    }

    public class SeekCompletedEventArgs : EventArgs
    {
        public SeekCompletedEventArgs(long time) { Time = time; }
        public long Time { get; private set; }
    }
}
