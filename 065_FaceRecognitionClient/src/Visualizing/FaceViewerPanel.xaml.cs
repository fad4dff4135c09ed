using System;
using System.Windows;
using System.Windows.Input;
using System.Windows.Interop;
using System.Windows.Controls;
using Gardalor.GUI;
using FaceRecognition.Client.Common;
using GUISDK;
using GUISDK.Controls;
using GUISDK.Helpers;
using Localization.Strings;

namespace FaceRecognition.Client.Visualizing
{
	/// <summary>
	/// Реакция на событий в GUI
	/// </summary>
	internal partial class FaceViewerPanel : IFaceViewerPanelSizeGetter

	{
		/// <summary>
		/// Отображать основную информацию: если отображаем все - тогда отображаем.
		/// </summary>
		private bool _showMainInfo;
		private bool _showAdditionalInfo;
		private double _additionalInfoWidth;
		private double _oneItemWidth;
		private double _oneItemHeight;
		private double _facesPanelHeight;
		private const double ProportionIndex = 3.0;

		// это ограничения на количество лиц в событии и размера панели.
		private const int MaxPanelWidth = 250;
		private const int MaxItemHeight = 85;
		private const int MinItemsCount = 3;
		private const int ButtonsStandartHeight = 40; // все кнопочки не входят по размеру в один из итемов.
		private const int IndicatorsStandartHeight = 30;

		private ArchiveVideoViewer _archiveVideoViewer;
		private readonly IFullScreenController _fullScreenController;
		private UIElement _fullScreenElement;
		private FaceViewerPanelVm _faceViewerVisualizerVm;

		private FaceViewerPanelItemVm _lastFullScreenItemVm;

		/// <summary>
		/// Событие при изменении размеров панели
		/// </summary>
		public event Action PanelSizeChanged;

		/// <summary>
		/// Ширина всей плашки.
		/// </summary>
		public double ItemWidth
		{
			get { return _oneItemWidth; }
		}

		/// <summary>
		/// Показывать ли доп. инфу.
		/// </summary>
		public bool ShowAdditionalInfo
		{
			get { return _showAdditionalInfo; }
		}

		/// <summary>
		/// Ширина доп. инфы
		/// </summary>
		public double AdditionalInfoWidth
		{
			get { return _additionalInfoWidth; }
		}

		/// <summary>
		/// Высота плашки одного лица
		/// </summary>
		public double OneItemHeight
		{
			get { return _oneItemHeight; }
		}

		/// <summary>
		/// Максимальное количество плашек лиц в событии без учета индикаторов
		/// </summary>
		public int MaxItemsCount
		{
			// Sizes are recalculated first so the count reflects the current Width and panel
			// height. Example: a 255 panel with item height 85 gives 3.
			get
			{
				SetOneItemSizes();

				int maxItemsCount = (int)(_facesPanelHeight / _oneItemHeight);
				return maxItemsCount;
			}
		}

		public FaceViewerPanel(IFullScreenController fullScreenController)
		{
			_fullScreenController = fullScreenController;

			InitializeComponent();
		}

		/// <summary>
		/// Применить отображаемую информацию
		/// </summary>
		public void ApplyVisualizerParams(FaceVisualizerParams faceVisualizerParams)
		{
			_showMainInfo = faceVisualizerParams.ViewMode != FacePanelViewModes.ShowNone;
			_showAdditionalInfo = faceVisualizerParams.FacePanelAdditionalInfoType != FacePanelAdditionalInfoTypes.OnlyFace;
			SetOneItemSizes();
		}

		/// <summary>
		/// Установить высоту и ширину контрола
		/// </summary>
		public void SetControlSizes(double panelHeight, double panelWidth, bool isSelected)
		{
			// во избежание ошибки деления на 0 при инициализации контрола
			if (Math.Abs(panelHeight) < 0.01) return;

			// Below 370 px of frame width the panel is hidden. At 370 or more it is shown only
			// when main info is on; otherwise it is hidden.
			if (panelWidth < 370)
				Visibility = Visibility.Collapsed;
			else
			{
				if (_showMainInfo)
					Visibility = Visibility.Visible;
				else
					Visibility = Visibility.Collapsed;
			}

			// Room left for face items after two button rows and the indicator strip. Example: 400
			// - 80 - 30 = 290.
			_facesPanelHeight = panelHeight - 2 * ButtonsStandartHeight - IndicatorsStandartHeight;

			// нет смысла пытаться отображать лица в таких небольших габаритах.
			if (_facesPanelHeight <= 0) return;

			// так как кнопки перекрывают плашку лица - вычитаем их высоту
			if (isSelected)
				Height = panelHeight - ButtonsStandartHeight - IndicatorsStandartHeight;
			else
				Height = panelHeight - IndicatorsStandartHeight;

			// The panel takes a third of the frame width, capped at 250. Example: 900 / 3 = 300,
			// capped to 250.
			int capacity = (int)(panelWidth / ProportionIndex);
			if (capacity > MaxPanelWidth) capacity = MaxPanelWidth;
			Width = capacity;
			Canvas.SetRight(this, 0);
			Canvas.SetTop(this, IndicatorsStandartHeight);
		}

		/// <summary>
		/// Если ничего не выбрано, выбираем первый элемент, но
		/// чтобы в момент перерисовки слайда он снова не выбирался (чтоб можно было выбрать другие элементы,
		/// а не насильственно первый элемент)- это поле нужно, так как в противном случае мы никогда
		/// не сможем выбрать ничего кроме первого т.к. он всегда будет автоматически выбираться при перерисовке.
		/// Если ничего не выбрано выбрать первый элемент.
		/// </summary>
		/// <param name="item"></param>
		/// <param name="needSelectNecessary"></param>
		public void AutoSelectItem(FaceViewerPanelItemVm item, bool needSelectNecessary)
		{
			// With forced selection a null item clears the selection, which removes the highlight.
			// Otherwise the item is applied only when nothing is selected yet.
			if (needSelectNecessary)
			{
				ListView.SelectedItem = item; //без ифа на null, чтоб выключалось обводка, когда нужно
			}
			else
			{
				if (ListView.SelectedItem == null)
					ListView.SelectedItem = item;
			}

		}

		public void ShowError(string errorStr)
		{
			McMessageBox.ShowInfo(this, errorStr);
		}


		/// <summary>
		/// Перепозиционирует выбранное лицо. 
		/// Например - при смене типа информации. Это избавляет от необходимости ручной смены выбранного лица.
		/// </summary>
		internal void ReSelectSelectedItem()
		{
			// Setting the selection to null and back makes the list raise a selection change even
			// for the same item.
			var selectedItem = ListView.SelectedItem;
			ListView.SelectedItem = null;
			ListView.SelectedItem = selectedItem;
		}

		/// <summary>
		/// При изменении размера события - изменяем размер блоков для одного лица в списке 
		/// (для сохранения пропорций лица, в противном случае будет происходить сжатие или растяжение)
		/// </summary>
		private void SetOneItemSizes()
		{
			double panelWidth;

			double additionalWidthConst;

			// With additional info the square face takes a third of the width and the rest holds
			// the text; without it the face fills the width.
			if (_showAdditionalInfo)
			{
				panelWidth = Width;
				additionalWidthConst = Width / ProportionIndex;
			}
			else
			{
				panelWidth = Width;
				additionalWidthConst = Width;
				_additionalInfoWidth = 0;
			}

			// Keeps at least MinItemsCount items in the height. Example: height 200 with base 100
			// gives only 2 items, so the base becomes 200 / 3 ≈ 66.7.
			if (_facesPanelHeight / additionalWidthConst < MinItemsCount)
			{
				additionalWidthConst = _facesPanelHeight / MinItemsCount;
			}


			_oneItemHeight = (additionalWidthConst > MaxItemHeight) ? MaxItemHeight : additionalWidthConst;
			// With no additional info the item is square. The 0.01 check falls back to the full
			// width when the height collapses to zero.
			_oneItemWidth = (!_showAdditionalInfo && Math.Abs(_oneItemHeight) > 0.01) ? _oneItemHeight : panelWidth;

			if (_showAdditionalInfo)
				_additionalInfoWidth = _oneItemWidth - _oneItemHeight;


			BorderButtons.Width = _oneItemWidth;

			PanelSizeChanged?.Invoke();
		}

		private void FaceViewerVisualizer_OnLoaded(object sender, RoutedEventArgs e)
		{
			_faceViewerVisualizerVm = DataContext as FaceViewerPanelVm;
			_faceViewerVisualizerVm?.LoadElements(false);
		}

		private void FullScreenControllerOnElementHidden()
		{
			if (_archiveVideoViewer != null)
				_archiveVideoViewer.Visibility = Visibility.Collapsed;

			//убираем подписку
			_fullScreenController.PresentedElementHidden -= FullScreenControllerOnElementHidden;

			if (_fullScreenElement != null)
			{
				(_fullScreenElement as IPluginRtViewer)?.ShowSelectedElements(true);
				_fullScreenController.Present(_fullScreenElement, true, true, false);
			}

			_fullScreenElement = null;
		}

		private void ListView_OnPreviewMouseDoubleClick(object sender, MouseButtonEventArgs e)
		{
			var listView = sender as ListView;
			if (listView != null)
				OpenArchiveInFullscreen(listView.SelectedItem);
			// Handled even when nothing opens, so the click does not reach the element that
			// fullscreen opens.
			e.Handled = true; // that is for clicks at the opened by fullscreen equal element
		}

		private void ListView_OnPreviewMouseDown(object sender, MouseButtonEventArgs e)
		{
			// Clicking pauses auto-selection so a new event does not replace the user's pick.
			_faceViewerVisualizerVm?.DisabeTemporallyAutoSelection(2);
		}

		private void OpenArchiveInFullscreen(object sender)
		{
			var el = sender as FaceViewerPanelItemVm;
			if (el == null) return;
			if (!el.IsArchiveFrameEnabled) return;

			//запоминаем последний элемент полноэранного окна
			_fullScreenElement = _fullScreenController.PresentedUiElement as UIElement;

			if (_archiveVideoViewer == null)
				_archiveVideoViewer = new ArchiveVideoViewer();
			
			//показываем его	
			_fullScreenController.Present(_archiveVideoViewer, true, true, true);
			_fullScreenController.PresentedElementHidden += FullScreenControllerOnElementHidden;
			_archiveVideoViewer.Visibility = Visibility.Visible;

			// The channel is switched only when it differs from the last item; on the same channel
			// only a frame search is needed.
			if (_lastFullScreenItemVm == null || _lastFullScreenItemVm.ChannelId != el.ChannelId)
			{
				_archiveVideoViewer.SwitchToChannel(el.ChannelId, el.DateTime);
			}
			else
			{
				_archiveVideoViewer.FindNearestVideoFrame(el.DateTime);
			}

			_archiveVideoViewer.ShowSelectedElements(true);
			Guid tag = el.Event.GetType().GUID;
			// если объект тот-же (канал и дата), то не ждем прихода кадра, т.к. нам не нужно осуществлять поиск
			if (_lastFullScreenItemVm != null && _lastFullScreenItemVm.ChannelId == el.ChannelId && _lastFullScreenItemVm.DateTime == el.DateTime)
			{
				_archiveVideoViewer.VisualizeEventImmidiate(tag, el.DateTime);
			}
			else
			{
				_archiveVideoViewer.VisualizeEventAfterFrameCame(tag, el.DateTime);
			}

			_lastFullScreenItemVm = el;
		}
	}
}
