/*
 * Puts one face card panel into a drawing cell. The constructor builds the view and its view model
 * and links their events. It then places the view on the cell canvas and applies the cell's stored
 * visualizer settings. DrawFaceEvent turns each face event into a card, attaching the matching
 * catalog record when one exists, and hands it to the view model. Canvas size and cell selection
 * changes resize the view and let the view model remove cards. Dispose takes the view off the
 * canvas and drops the canvas and selection handlers.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using Gardalor;
using Gardalor.GUI;
using FaceRecognition.Client.Common;
using FaceRecognition.Events;

namespace FaceRecognition.Client.Visualizing
{
    /// <summary>
    /// Логика одного ячейки-панельки с карточками найденных лиц
    /// </summary>
    // ReSharper disable once InconsistentNaming
    internal class FaceViewerPanelController : IDisposable
    {
        private readonly Guid _channelId;
        private readonly FaceViewerPanelVm _faceViewerPanelVm;
        private readonly FaceViewerPanel _faceViewerPanel;
        private readonly Canvas _drawingCanvas;
        private readonly IDrawingPanel _drawingPanel;
        private readonly IFaceContext _faceContext;
        /// <summary>
        /// Selection state and canvas size are cached because each event handler receives only one
        /// of them, but SetControlSizes needs all three.
        /// </summary>
        private bool _isSelected;

        private double _panelHeight;
        private double _panelWidth;
        private FaceVisualizerParams _visualizerParams;

        public FaceViewerPanelController(Guid channelId, IFaceContext faceContext, Canvas drawingCanvas,
            IDrawingPanel drawingPanel, PluginVisualizerParams pluginVisualizerParams)
        {
            _channelId = channelId;
            _drawingCanvas = drawingCanvas;
            _drawingPanel = drawingPanel;
            _faceContext = faceContext;

            // Loaded first because both ApplyVisualizerParams calls at the end of the constructor
            // read it.
            _visualizerParams = LoadVisualizerParams(pluginVisualizerParams);

            var bigPanel = _faceContext.PluginToolSet.InteractionController.GridCellFullScreenController;
            _faceViewerPanel = new FaceViewerPanel(bigPanel);
            _faceViewerPanelVm = new FaceViewerPanelVm(channelId, _faceContext, _faceViewerPanel);
            _faceViewerPanel.DataContext = _faceViewerPanelVm;

            // The view reports size changes to the view model, and the view model drives
            // auto-selection, error display and re-selection back on the view.
            _faceViewerPanel.PanelSizeChanged += _faceViewerPanelVm.OnPanelSizeChanged;
            _faceViewerPanelVm.ItemAutoSelected += _faceViewerPanel.AutoSelectItem;
            _faceViewerPanelVm.ShowError += _faceViewerPanel.ShowError;
            _faceViewerPanelVm.SelectedElementChanged += _faceViewerPanel.ReSelectSelectedItem;

            // Until the first SizeChanged arrives, the cached size stays 0 by 0.
            drawingCanvas.SizeChanged += ControlsContainer_SizeChanged;
            drawingCanvas.Children.Add(_faceViewerPanel);
            drawingPanel.SelectionChanged += DrawPanelOnSelectionChanged;

            _faceViewerPanel.HorizontalAlignment = HorizontalAlignment.Center;
            _faceViewerPanel.VerticalAlignment = VerticalAlignment.Bottom;

            _faceViewerPanelVm.ApplyVisualizerParams(_visualizerParams);
            _faceViewerPanel.ApplyVisualizerParams(_visualizerParams);
        }

        public void Dispose()
        {
            // Removes the view and detaches the two handlers this class put on outside objects, so
            // the canvas and drawing panel stop calling into this controller.
            _drawingCanvas.Children.Remove(_faceViewerPanel);
            _drawingCanvas.SizeChanged -= ControlsContainer_SizeChanged;
            _drawingPanel.SelectionChanged -= DrawPanelOnSelectionChanged;
        }

        public async Task DrawFaceEvent(FaceDetectedNotifyEvent faceEvent, bool isAlarm)
        {
            try
            {
                // Loads the whole catalog for each event and takes the record whose Id equals the
                // event's FaceId. When none matches, record stays null and the card is shown as
                // not in the catalog.
                var allRecords = await _faceContext.RemoteProvider.GetRecordsAsync();
                var record = allRecords.FirstOrDefault(faceCatalogRecord => faceCatalogRecord.Id == faceEvent.FaceId);

                var oneItemHeight = _faceViewerPanelVm.OneItemHeight;

                // The channel name is passed empty. The height comes from the view model, so the
                // cropped photo is requested at one card's height.
                var itemVm = new FaceViewerPanelItemVm(faceEvent, "", record, _channelId,
                    _faceContext, isAlarm, oneItemHeight)
                {
                    FacePanelAdditionalInfoTypes = _visualizerParams.FacePanelAdditionalInfoType
                };

                _faceViewerPanelVm.AddFaceRecord(itemVm);
            }
            catch (FaceCommandLicenseException ex)
            {
                // A license failure also raises a flag on the view model. Other failures are only
                // logged and not rethrown.
                _faceViewerPanelVm.LicenseErrorDetected = true;
                LogManager.LogException(ex, "DrawRecognizedPlate");
            }
            catch (Exception ex)
            {
                LogManager.LogException(ex, "DrawRecognizedPlate");
            }
        }

        public void ApplyFaceVisualizerParams(FaceVisualizerParams faceVisualizerParams)
        {
            _visualizerParams = faceVisualizerParams;
            _faceViewerPanelVm.ApplyVisualizerParams(_visualizerParams);
            _faceViewerPanel.ApplyVisualizerParams(_visualizerParams);
        }

        public FaceVisualizerParams GetFaceVisualizerParams()
        {
            return _visualizerParams;
        }

        private FaceVisualizerParams LoadVisualizerParams(PluginVisualizerParams pluginVisualizerParams)
        {
            // Creates and stores a default settings object when the cell has none. Later loads
            // then get the same instance back from ParamsRef. The cast throws if ParamsRef holds
            // another type.
            if (null == pluginVisualizerParams.ParamsRef)
            {
                pluginVisualizerParams.ParamsRef = new FaceVisualizerParams();
            }

            return (FaceVisualizerParams)pluginVisualizerParams.ParamsRef;
        }

        private void DrawPanelOnSelectionChanged(bool isSelected)
        {
            _isSelected = isSelected;
            // Resizes with the cached canvas size, then calls RemoveItemsIfNeed, the same order
            // the size handler uses.
            _faceViewerPanel.SetControlSizes(_panelHeight, _panelWidth, isSelected);
            _faceViewerPanelVm.RemoveItemsIfNeed();
        }

        private void ControlsContainer_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            // The direct cast throws for a sender that is not a Panel, so the null check only
            // stops a null sender.
            var panel = (Panel)sender;

            if (null == panel)
            {
                return;
            }
            _panelHeight = panel.ActualHeight;
            _panelWidth = panel.ActualWidth;
            _faceViewerPanel.SetControlSizes(_panelHeight, _panelWidth, _isSelected);
            _faceViewerPanelVm.RemoveItemsIfNeed();
        }
    }
}
