/*
 * Shows a plate image and formatted plate text in a badge at the top-right of a drawing canvas,
 * and draws a rectangle around a recognized plate on the drawing panel. DrawRecognizedPlate either
 * draws at once or, on panels taller than 370, stores the event for later. Each visualized archive
 * frame then uses the stored event to fill the badge, clear the old visual and draw the rectangle
 * on the UI thread. Until an event is stored, the frame handler clears the panel and polls for
 * about three seconds. Dispose unhooks both handlers and removes the badge.
 */
using System;
using System.Diagnostics;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using Gardalor.GUI;
using AutoVPRSPlugin;
using GUISDK.Helpers;
using PlateRecognition.Client.Common;
using PlateRecognition.Common;

namespace PlateRecognition.Client.Visualizing
{
    /// <summary>
    /// Рисует прямоугольник выбранного автомобильного номера
    /// </summary>
    internal class CarViewerPlateVisualizer : IDisposable
    {
        private readonly IDrawingPanel _drawingPanel;

        private readonly Canvas _drawingCanvas;

        /// <summary>
        /// The visual that CarUtils.DrawRectangle draws into, exposed so the host can attach it.
        /// </summary>
        public DrawingVisual DrawingVisual => _drawingVisual;

        private readonly DrawingVisual _drawingVisual = new DrawingVisual();

        private readonly CarViewerPlateView _carViewerPlateView = new CarViewerPlateView();

        private readonly CarViewerPlateVm _carViewerPlateVm = new CarViewerPlateVm();

        /// <summary>
        /// Volatile because the polling loop reads it after awaits while Dispose sets it.
        /// </summary>
        private volatile bool _disposed;

        /// <summary>
        /// The last event stored by DrawRecognizedPlate for tall panels; null until the first one
        /// is stored.
        /// </summary>
        private PlateRecognizedEvent _nullablePlateEventToVisualize;

        public CarViewerPlateVisualizer(IDrawingPanel drawingPanel, Canvas drawingCanvas)
        {
            if (drawingPanel == null) throw new ArgumentNullException(nameof(drawingPanel));
            if (drawingCanvas == null) throw new ArgumentNullException(nameof(drawingCanvas));

            _drawingPanel = drawingPanel;
            _drawingCanvas = drawingCanvas;

            // The badge starts hidden and becomes visible only when an archive frame is visualized
            // with a stored event.
            _carViewerPlateView.Visibility = Visibility.Collapsed;
            _carViewerPlateView.DataContext = _carViewerPlateVm;

            _drawingCanvas.Children.Add(_carViewerPlateView);

            //Ставим плашку справа вверху
            Canvas.SetRight(_carViewerPlateView, 0);
            Canvas.SetTop(_carViewerPlateView, 0);
            // Narrow canvases hide the badge on resize; see OnDrawingCanvasSizeChanged.
            _drawingCanvas.SizeChanged += OnDrawingCanvasSizeChanged;

            _drawingPanel.ArchiveFrameVisualized += DrawingPanelOnArchiveFrameVisualized;
        }

        private async Task Wait3SecondsForPlateEventCame()
        {
            // The limit is in milliseconds because it is compared with ElapsedMilliseconds. With
            // one-second delays, the stored event is checked about three times before giving up.
            int waitingTimeSec = 3000;
            Stopwatch sw = Stopwatch.StartNew();
            while (sw.ElapsedMilliseconds < waitingTimeSec)
            {
                // Stops early on disposal or as soon as an event has been stored.
                if (_disposed || _nullablePlateEventToVisualize != null)
                {
                    break;
                }

                await Task.Delay(TimeSpan.FromSeconds(1));
            }
        }

        private async void DrawingPanelOnArchiveFrameVisualized()
        {
            try
            {
                // With no event stored yet, the panel is cleared first; the handler continues only
                // if an event arrives while waiting.
                if (_nullablePlateEventToVisualize == null)
                {
                    Invoking.BeginInvokeIfRequired(() =>
                    {
                        try
                        {
                            _drawingPanel.ClearVisual();
                        }
                        catch(Exception e)
                        {
                            PlateRecognitionCommon.Logger.LogException(e, "Error when trying to clear drawing panel on archive frame");
                        }
                    });

                    await Wait3SecondsForPlateEventCame();
                    if (_nullablePlateEventToVisualize == null)
                    {
                        return;
                    }
                }

                // Unrecognized plates get neither a badge nor a rectangle.
                if (_nullablePlateEventToVisualize.IsUnrecognizedPlateEvent) return;

                var gui = _drawingPanel as IPluginArchiveViewer;
                // Only an archive viewer panel is asked about the event time. If it declines, the
                // panel is cleared and the badge is hidden; other panels always draw.
                if (gui != null && !gui.IsNeedVisualizeEvent(_nullablePlateEventToVisualize.EventTime))
                {
                    _drawingPanel.ClearVisual();
                    _carViewerPlateView.Visibility = Visibility.Collapsed;
                    return;
                }

                Invoking.BeginInvokeIfRequired(() =>
                {
                    _carViewerPlateView.Visibility = Visibility.Visible;

                    // The surface is read before ClearVisual because the plate image is cut from
                    // it.
                    var surface = _drawingPanel.GetDrawSurface();

                    //Старый визуал плашки номера нам уже никогда не понадобится, так как мы уже отобразили стоп-кадр с плашкой номера
                    _drawingPanel.ClearVisual();

                    var image = CarUtils.GetPlateImage(surface, _nullablePlateEventToVisualize);
                    _carViewerPlateVm.RecognizedPlateImage = image;

                    var formattedPlate = PlateNumberHelper.GetFormattedPlateString(_nullablePlateEventToVisualize.PlateText,
                        _nullablePlateEventToVisualize.PlateTextFormat);
                    _carViewerPlateVm.RecognizedPlateString = formattedPlate;

                    // The rectangle is drawn only after the old visual has been cleared.
                    CarUtils.DrawRectangle(_drawingPanel, _nullablePlateEventToVisualize, _drawingVisual);
                });
            }
            catch (Exception e)
            {
                PlateRecognitionCommon.Logger.LogException(e, "CarViewerPlateVisualizer -> Ошибка при попытке отрисовать событие");
            }
        }

        public void Dispose()
        {
            _disposed = true;
            _drawingPanel.ArchiveFrameVisualized -= DrawingPanelOnArchiveFrameVisualized;
            this._drawingCanvas.SizeChanged -= OnDrawingCanvasSizeChanged;
            _drawingCanvas.Children.Remove(_carViewerPlateView);
        }

        /// <summary>
        /// Skips unrecognized plates and absolute coordinates. On tall panels it only stores the
        /// event for the next archive frame; otherwise it draws the rectangle at once.
        /// </summary>
        public void DrawRecognizedPlate(PlateRecognizedEvent plateEvent)
        {
            if (plateEvent.IsUnrecognizedPlateEvent) return;
            if (!IsRelativeCoordinates(plateEvent)) return;
            if (NeedToDrawRecognizedPlate())
            {
                _nullablePlateEventToVisualize = plateEvent;
                return;
            }
            CarUtils.DrawRectangle(_drawingPanel, plateEvent, _drawingVisual);
        }

        /// <summary>
        /// The lifted comparison gives false for a null panel, so drawing then happens at once.
        /// </summary>
        private bool NeedToDrawRecognizedPlate() => _drawingPanel?.PanelHeight > 370;

        /// <summary>
        /// Accepts the event only when all four edges are at most 1. For example, L 0.2 and R 0.4
        /// pass, while R 640 is rejected.
        /// </summary>
        private bool IsRelativeCoordinates(PlateRecognizedEvent plateEvent)
        {
            //Проверяем, что события в относительных координатах. Если пришло событие с указанием плашки в абсолютных координатах (правильно - всегда относительные координаты), тогда нам ничего со старым кодом нельзя делать,
            //Тк иначе старый код сломается при обработке такого события - ничего отрисовать не сможет.
            return plateEvent.L <= 1 && plateEvent.R <= 1 && plateEvent.B <= 1 && plateEvent.T <= 1;
        }



        /// <summary>
        /// This only hides the badge; it becomes visible again only through the archive frame
        /// handler.
        /// </summary>
        private void OnDrawingCanvasSizeChanged(object sender, SizeChangedEventArgs e)
        {
            if (_drawingPanel.PanelWidth < 370)
            {
                _carViewerPlateView.Visibility = Visibility.Collapsed;
            }
        }
    }
}
