/*
 * Shows face detection events for one channel. For archive viewers, Initialize creates only the
 * controller that draws face rectangles into the DrawingVisual returned by Visual. Otherwise it
 * creates a face context, the controller for the panel over the frame, and a settings menu item.
 * ProcessEvent keeps only face-detected events and passes each one to whichever controllers exist.
 * The menu opens a modal settings window whose save writes into the panel controller's parameters,
 * and Release disposes both controllers.
 */
using System;
using System.Windows;
using System.Windows.Media;
using Gardalor;
using Gardalor.GUI;
using Gardalor.RealTimeFrameProviding;
using FaceRecognition.Client.Common;
using FaceRecognition.Events;
using GUISDK.Controls;
using GUISDK.Helpers;
using GUISDK.Themes;
using Localization.Strings;

namespace FaceRecognition.Client.Visualizing
{
	// Существует 2 больших контейнера на котором перерисовываются объекты:
	//  1. На картинке получаемой в очереди визуализации GetRealtime/Archive - отрисовывается самый тяжелый слой прям с таргетом, сложные эффректы, область рисуется там же
	//  2. Panel стоящий поверх кадра в котором отрисовывается текст отладочный и id обьекта
	// FaceViewerPhizController - 1 контейнер
	// FaceViewerPanelController - 2 контейнер
	internal class FaceVisualizer : PluginVisualiser
	{
		/// <summary>
		/// Created only when the draw panel is not an archive viewer.
		/// </summary>
		private FaceViewerPanelController _faceViewerPanelController;
		/// <summary>
		/// Created only for archive viewers; its DrawingVisual is the one Visual returns.
		/// </summary>
		private FaceViewerPhizController _faceViewerPhizController;
		private MenuAction _editSettingsMenuAction;
		private IPluginClientToolSet _pluginToolSet;
		public FaceVisualizer(Guid analystPluginId) : base(analystPluginId)
		{
		}

		/// <summary>
		/// Null until Initialize has run for an archive viewer.
		/// </summary>
		public override DrawingVisual Visual
		{
			get { return _faceViewerPhizController?.DrawingVisual; }
		}

		public override void Initialize(Guid channelId, IPluginClientToolSet pluginToolSet, IPluginVisualizerSet pluginVisualizerSet)
		{
			_pluginToolSet = pluginToolSet;
			base.Initialize(channelId, pluginToolSet, pluginVisualizerSet);

			// Archive viewers return early, so they get no face context, no panel controller and
			// no menu action.
			if (DrawPanel is IPluginArchiveViewer)
			{
				//очищаем предыдущую прогу
				_faceViewerPhizController?.Dispose();
				_faceViewerPhizController = new FaceViewerPhizController(DrawPanel, this.ControlsContrainer);
				return;
			}

			IFaceContext faceContext = FaceContext.Create(AnalystPluginId, _pluginToolSet, channelId);
			//очищаем предыдущую прогу
			_faceViewerPanelController?.Dispose();
			// A repeated Initialize disposes the previous panel controller before replacing it.
			_faceViewerPanelController = new FaceViewerPanelController(channelId, faceContext, ControlsContrainer, DrawPanel, pluginVisualizerSet.VisualizeParams);
			InitMenuActions();
		}

		/// <summary>
		/// The method is async void; the awaited panel drawing sits inside the try, so its
		/// exceptions are logged here rather than leaving the method.
		/// </summary>
		public override async void ProcessEvent(Guid chId, RawEvent chEv, bool isAlarm)
		{
			var faceDetectedEvent = chEv as FaceDetectedNotifyEvent;
			if (faceDetectedEvent == null) return;

			if (_pluginToolSet == null) return;//чтоб для видеокдраров не висело, плагин то загружает для кадробуфера !!!

			try
			{
				// Each Initialize path creates one of the two controllers, and each one that is
				// not null receives the event.
				_faceViewerPhizController?.DrawFaceRectangle(faceDetectedEvent);
				if (_faceViewerPanelController != null)
				{
					await _faceViewerPanelController.DrawFaceEvent(faceDetectedEvent, isAlarm);
				}
			}
			// для обрезанных краями лиц в десктопе порой возникает такое -  'ArgumentException: Parameter is not valid' - встречается только на десктопе.
			// Еще сюда попадает BoundingRect - он не может быть полностью вне кадра - 'Значение вне недопустимого диапазона, метка: boundingRect'.
			catch (ArgumentException)
			{
				LogManager.LogDebug("Ошибка. Лицо выходит за границы кадра.");
			}
			catch (Exception e)
			{
				LogManager.LogException(e, "Ошибка при визуализации события");
			}
		}

		/// <summary>
		/// Both controllers are disposed inside one try, so a throw from the first skips the
		/// second; base.Release runs either way.
		/// </summary>
		public override void Release()
		{
			try
			{
				_faceViewerPanelController?.Dispose();
				_faceViewerPhizController?.Dispose();
			}
			catch (Exception e)
			{
				LogManager.LogException(e, "FaceVisualizer->Release");
			}

			base.Release();
		}

		public override void Clear() { }

		private void InitMenuActions()
		{
			// Registered only on the path that creates the panel controller, which the settings
			// handlers below read.
			_editSettingsMenuAction = new MenuAction(3, 2147483646, null)
			{
				Header = Localization.Strings.FaceRecognitionPlugin.Visualiser.ViewerSettings,
				IsPlugin = true,
				IconIndex = -1,
				IsImage = true,
				PathBrush = StyleDictionary.BlueBrush,
				PathImage = GUISDK.Themes.PathIconDictionary.GetTemplateByName("Face24Px"),
				Command = new RelayCommand(ShowSettingsEditor),
			};
			this.RegisterPluginMenuAction(_editSettingsMenuAction);
		}

		private void OnSettingsSaved(FaceViewerSettings faceViewerSettings)
		{
			FaceVisualizerParams faceVisualizerParams = _faceViewerPanelController.GetFaceVisualizerParams();

			// The window stores a positive auto-select flag; the parameters store its negation.
			faceVisualizerParams.DisableAutoSelectNewRecord = !faceViewerSettings.IsAutoSelectNewRecord;
			faceVisualizerParams.OnlyIdentifiedFaces = faceViewerSettings.OnlyIdentifiedFaces;
			// Main info off maps to ShowAdditionalInfo; ShowNone is never set here.
			faceVisualizerParams.ViewMode = faceViewerSettings.ShowMainInfo ? FacePanelViewModes.ShowAll : FacePanelViewModes.ShowAdditionalInfo;
			faceVisualizerParams.FacePanelAdditionalInfoType = faceViewerSettings.SelectedItemTypes;

			_faceViewerPanelController.ApplyFaceVisualizerParams(faceVisualizerParams);
		}

		private void ShowSettingsEditor(object o)
		{
			FaceVisualizerParams faceVisualizerParams = _faceViewerPanelController.GetFaceVisualizerParams();
			FaceViewerSettings faceViewerSettings = new FaceViewerSettings(faceVisualizerParams);
			// The handler captures this settings instance, so a save reads the values edited in
			// this window.
			faceViewerSettings.SettingsSaved += () => this.OnSettingsSaved(faceViewerSettings);
			McStyledWindow mcStyledWindow = new McStyledWindow()
			{
				Content = faceViewerSettings,
				SizeToContent = SizeToContent.WidthAndHeight,
				Title = Localization.Strings.FaceRecognitionPlugin.Visualiser.Header,
				Owner = AncestorHelper.FindActiveWindow(),
				ResizeMode = ResizeMode.NoResize
			};
			// However the window is closed, the menu action is unchecked afterwards.
			mcStyledWindow.Closed += (sender, args) => { _editSettingsMenuAction.IsChecked = false; };
			mcStyledWindow.ShowDialog();
		}
	}
}
