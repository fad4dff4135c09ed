/*
 * Draws an orange-red frame around a detected face on an archive frame in a drawing panel.
 * DrawFaceRectangle only stores the latest event. Drawing happens when the panel raises
 * ArchiveFrameVisualized, which first waits about three seconds for an event if none is stored.
 * The panel decides whether the event time fits the shown frame. If not, the panel's visuals are
 * cleared; otherwise the face box, scaled to the canvas, is rendered into one reused
 * DrawingVisual. Dispose unsubscribes and ends any wait in progress.
 */
using System;
using System.Diagnostics;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using Gardalor;
using Gardalor.GUI;
using FaceRecognition.Events;
using GUISDK.Helpers;

namespace FaceRecognition.Client.Visualizing
{
    // ReSharper disable once InconsistentNaming
    internal class FaceViewerPhizController : IDisposable
    {
        /// <summary>
        /// Volatile so the wait loop, resuming after each await, sees a Dispose made meanwhile.
        /// </summary>
        private volatile bool _disposed;
        private readonly IDrawingPanel _drawingPanel;
        private readonly Canvas _drawingCanvas;
        /// <summary>
        /// Holds only the most recent event. Each DrawFaceRectangle call overwrites it, and nothing
        /// here resets it to null.
        /// </summary>
        private FaceDetectedNotifyEvent _nullableFaceEventToVisualize;
        private readonly DrawingVisual _drawingVisual = new DrawingVisual();
        public DrawingVisual DrawingVisual
        {
            get { return _drawingVisual; }
        }

        public FaceViewerPhizController(IDrawingPanel drawingPanel, Canvas drawingCanvas)
        {
            if (null == drawingPanel)
            {
                throw new ArgumentNullException("drawingPanel");
            }
            if (null == drawingCanvas)
            {
                throw new ArgumentNullException("drawingCanvas");
            }

            _drawingPanel = drawingPanel;
            _drawingCanvas = drawingCanvas;
            _drawingPanel.ArchiveFrameVisualized += DrawingPanelOnArchiveFrameVisualized;
        }

        public void Dispose()
        {
            _disposed = true;
            _drawingPanel.ArchiveFrameVisualized -= DrawingPanelOnArchiveFrameVisualized;
        }

        public void DrawFaceRectangle(FaceDetectedNotifyEvent faceEvent)
        {
            _nullableFaceEventToVisualize = faceEvent;
        }

        /// <summary>
        /// Polls once per second for up to 3000 ms, ending early on dispose or once an event is
        /// stored. A late event is therefore noticed up to about a second after it arrives.
        /// </summary>
        private async Task Wait3SecondsForPlateEventCame()
        {
            // задержка присходит из-за ожидания необходимого кадра данных с сервера срабатывания
            const int waitingTimeSec = 3000;
            var sw = Stopwatch.StartNew();

            while (sw.ElapsedMilliseconds < waitingTimeSec)
            {
                if (_disposed || _nullableFaceEventToVisualize != null)
                {
                    break;
                }
                await Task.Delay(1000);
            }
        }

        private async void DrawingPanelOnArchiveFrameVisualized()
        {
            try
            {
                // Waits only when nothing has arrived yet. If the wait ends by timeout or dispose
                // with no event, nothing is drawn.
                if (null == _nullableFaceEventToVisualize)
                {
                    await Wait3SecondsForPlateEventCame();

                    //ждали - не дождались - выходим
                    if (null == _nullableFaceEventToVisualize)
                    {
                        return;
                    }
                }

                // The panel judges from the event time whether the current frame should show this
                // event.
                if (!(_drawingPanel as IPluginArchiveViewer).IsNeedVisualizeEvent(_nullableFaceEventToVisualize.EventTime))
                {
                    _drawingPanel.ClearVisual();
                    return;
                }

                // The DrawingVisual and canvas are WPF objects, so this work is handed to
                // Invoking.InvokeIfRequired.
                Invoking.InvokeIfRequired(() =>
                {
                    var recognitionAreaRect = GetFaceRecognitionAreaRect(_nullableFaceEventToVisualize);

                    var borderPen = new Pen(System.Windows.Media.Brushes.OrangeRed, 3);
                    
                    // Adds the visual only while it has no visual parent, so repeated frames do
                    // not add it twice.
                    if (null == AncestorHelper.FindVisualParent<UIElement>(_drawingVisual))
                    {
                        _drawingPanel.AddVisual(_drawingVisual);
                    }

                    // RenderOpen replaces the visual's earlier content, so only the newest
                    // rectangle is shown.
                    using (var dc = _drawingVisual.RenderOpen())
                    {
                        dc.DrawRectangle(null, borderPen, recognitionAreaRect);
                    }
                });
            }
            catch (Exception ex)
            {
                LogManager.LogException(ex, "FaceViewerPhizController -> Ошибка при попытке отрисовать событие");
            }
        }

        /// <summary>
        /// Scales the face fractions by the canvas size and pads 10 pixels on each side. Example:
        /// FaceLeft 0.25 and FaceWidth 0.1 on an 800-wide canvas give X = 190 and Width = 100.
        /// </summary>
        private Rect GetFaceRecognitionAreaRect(FaceDetectedNotifyEvent faceEvent)
        {
            return new Rect
            {
                X = faceEvent.FaceLeft * _drawingCanvas.ActualWidth - 10,
                Y = faceEvent.FaceTop * _drawingCanvas.ActualHeight - 10,
                Width = faceEvent.FaceWidth * _drawingCanvas.ActualWidth + 20,
                Height = faceEvent.FaceHeight * _drawingCanvas.ActualHeight + 20,
            };
        }
    }
}
