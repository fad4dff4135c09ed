/*
 * Side-panel button that opens the camera selection panel. On the first request it builds a
 * ChannelsSelector over the external data and file storage, then wraps it in undockable content
 * placed level with the button. Later requests return the cached content.
 */
using System.Windows;
using Gardalor.GUI;
using GUISDK.Helpers;
using Localization.Strings.GUI;
using GUISDK.Themes;

namespace CalviRa
{
	internal class ChannelsSelectorButton : McmToolPanelButton
	{
		private IMcmToolPanelExternalData _externalData;
		private readonly IMcmFilesStorage _mcmFilesStorage;

		public override bool CanUnselect => true;

		protected override bool PlaceContentAboutButton => false;

		public ChannelsSelectorButton(IMcmToolPanelExternalData externalData, IMcmFilesStorage mcmFilesStorage) :
			base(Localization.Strings.GUI.ToolPanel.Channels, (System.Windows.Media.Geometry)PathIconDictionary.GetTemplateByName("Camera32Px"))
		{
			if (mcmFilesStorage == null)
			{
				throw new System.ArgumentNullException(nameof(mcmFilesStorage));
			}
			_externalData = externalData;
			_mcmFilesStorage = mcmFilesStorage;
		}

		/// <summary>
		/// The external data reference is dropped before the base class disposes the cached
		/// content.
		/// </summary>
		public override void Dispose()
		{
			_externalData = null;
			base.Dispose();
		}

		/// <summary>
		/// Отдать превью с выбором камер
		/// </summary>
		/// <returns>Возвращают контрол настроек</returns>
		protected override IUndockableContent TryGetContentInternal()
		{
			// Cached content is returned as is, so repeated requests reuse one selector until the
			// base class clears the cache on undocking.
			if (ContentInstance != null)
			{
				return ContentInstance;
			}
			var content = new ChannelsSelector(_externalData, _mcmFilesStorage);

			// Контрол ToolPanel обязательно выше, чем кнопка ToolPanelButton
			var undockPos = default(Point);
			try
			{
				// The vertical offset of the button's top-left corner within the enclosing
				// ToolPanel becomes the content's top margin; for a button 120 units down, the
				// panel opens 120 units from the top.
				var toolPanel = AncestorHelper.FindVisualParent<Gardalor.GUI.ToolPanel>(this);
				undockPos = TranslatePoint(new Point(0, 0), toolPanel);
			}
			catch (System.Exception ex)
			{
				// If the lookup or the translation throws, the offset stays at (0, 0) and the
				// panel opens at the top.
				LoggerExtensions.Warn(ex, "не удалось определить позицию кнопки выбора камер относительно ToolPanel");
			}

			return new UndockableContent(MainWindow.ChannelSelectionDialogTitle, false, true, content)
			{
				VerticalAlignment = VerticalAlignment.Top,
				Margin = new Thickness(0, undockPos.Y, 0, 0),
				HorizontalAlignment = HorizontalAlignment.Left,
				HorizontalContentAlignment = HorizontalAlignment.Left
			};
		}
	}
}
