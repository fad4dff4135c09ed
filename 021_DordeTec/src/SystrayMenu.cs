/*
 * Puts a notification-area icon on screen with a context menu: show window, a separator, and stop
 * and exit. Showing the window and a left double-click on the icon raise ShowAndActivateEvent.
 * Stop and exit raises CloseAndStopEvent. When the debug setting disables the tray icon, nothing
 * is created and the fields stay null. ShowBallonInTray and Dispose check those fields for null.
 * Dispose unhooks the handlers and releases the icon, the menu and the items, and only the first
 * call does any work.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using Gardalor;
using Gardalor.Common;
using Gardalor.GUI;
using Gardalor.GUI.Demo;
using DordeTec.Properties;
using GUISDK.Helpers;
using Localization;

namespace DordeTec
{
	/// <summary>
	/// Системное меню
	/// </summary>
	public class SystrayMenu : ISystrayMenu,IDisposable
	{
		private NotifyIcon _trayNotifyIcon;
		private ContextMenu _contextMenu;
		private MenuItem _menuItemShowWindow;
		private MenuItem _menuItemSeparator;
		private MenuItem _menuItemStopApp;
		/// <summary>
		/// Makes repeated Dispose calls return at once.
		/// </summary>
		private bool _disposed;
		public event EventHandler CloseAndStopEvent;

		/// <summary>
		/// Системное меню
		/// </summary>
		public SystrayMenu()
		{
			if (!DebugParams.Instance.DebugVisualizationParams.DisableIconTray)
			{
				Initialize();
			}
		}

		/// <summary>
		/// Отображает всплывающее окно в трее с текстом message.
		/// </summary>
		public void ShowBallonInTray(string ballonTipText)
		{
			// A null or empty text is only logged and shows nothing.
			if (string.IsNullOrEmpty(ballonTipText) == false)
			{
				if (_trayNotifyIcon != null)
				{
                    _trayNotifyIcon.BalloonTipText = ballonTipText;
					// Shows the balloon with a 1000 ms timeout argument.
					_trayNotifyIcon.ShowBalloonTip(1000);
				}
			}
			else
			{
				Logger.Static.LogInfo("Invalid text then show balloon in tray");
			}
		}
		
		/// <summary>
		/// Общедоступный метод, который удаляет все ресурсы, освобожденные SystrayMenu
		/// </summary>
		public void Dispose()
		{
			if (_disposed)
			{
				return;
			}
			//освобождение неуправляемых ресурсов мэнэджед объектов
			if (_trayNotifyIcon != null)
			{
				// Handlers are removed before disposal, so a late mouse event cannot reach this
				// object after Dispose.
				_trayNotifyIcon.MouseDoubleClick -= TrayNotifyIconClick;
				_trayNotifyIcon.ContextMenu = null;
				_trayNotifyIcon.Icon = null;
				_trayNotifyIcon.Dispose();
				_trayNotifyIcon = null;
			}
			if (_contextMenu != null)
			{
				// The items are detached from the menu first and then disposed one by one below,
				// so each item is released exactly once through its own field.
				_contextMenu.MenuItems.Clear();
				_contextMenu.Dispose();
				_contextMenu = null;
			}
			
			if (_menuItemSeparator != null)
			{
				_menuItemSeparator.Dispose();
			    _menuItemSeparator = null;
			}
			if (_menuItemStopApp != null)
			{
				_menuItemStopApp.Click -= MenuItemStopAppClick;
				_menuItemStopApp.Dispose();
			    _menuItemStopApp = null;
			}
			if (_menuItemShowWindow != null)
			{
				_menuItemShowWindow.Click -= MenuItemShowWindowClick;
				_menuItemShowWindow.Dispose();
                _menuItemShowWindow = null;
			}
			GC.SuppressFinalize(this);
			_disposed = true;
		}

		private void Initialize()
		{
			try
			{
				_trayNotifyIcon = new NotifyIcon()
				{
					Icon = Resources.MelneDor,
					BalloonTipIcon = ToolTipIcon.Info,
                    BalloonTipTitle = Strings.SystemTray.ToolTipHint,
                    Text = Strings.SystemTray.ToolTipHint,
					Visible = !SystemMessageStore.IsDemoEnabled
				};
				
				_contextMenu = new ContextMenu();
				_menuItemShowWindow = new MenuItem(Strings.DordeTec.StatusWindow.ShowWindowMenuItem);
				_menuItemSeparator = new MenuItem("-");
				_menuItemStopApp = new MenuItem(Strings.DordeTec.StatusWindow.StopNExitMenuItem);
				_contextMenu.MenuItems.Add(_menuItemShowWindow);
				_contextMenu.MenuItems.Add(_menuItemSeparator);
				_contextMenu.MenuItems.Add(_menuItemStopApp);
				_trayNotifyIcon.ContextMenu = _contextMenu;

				_menuItemShowWindow.Click += MenuItemShowWindowClick;
				_menuItemStopApp.Click += MenuItemStopAppClick;
				_trayNotifyIcon.MouseDoubleClick += TrayNotifyIconClick;
			}
			catch (Exception ex)
			{
				// If construction fails partway, the fields assigned before the exception stay
				// set, and Dispose handles the rest as null.
				Logger.Static.LogException(ex, "Initialize NotifyIcon in tray");
			}
		}

		private void MenuItemShowWindowClick(object sender, EventArgs e)
		{
			OnShowAndActivateEvent();
		}

		private void TrayNotifyIconClick(object sender, MouseEventArgs e)
		{
			// Only left double-clicks open the window.
			if(e.Button == MouseButtons.Left)
				OnShowAndActivateEvent();
		}

		public event EventHandler ShowAndActivateEvent;
		private void OnShowAndActivateEvent()
		{
			if (ShowAndActivateEvent != null)
				ShowAndActivateEvent(this, EventArgs.Empty);
		}
		
		private void MenuItemStopAppClick(object sender, EventArgs e)
		{
			// The handler is copied to a local first, so an unsubscribe between the null check and
			// the call cannot cause a NullReferenceException.
			var handler = CloseAndStopEvent;
			if (handler != null) handler(this, EventArgs.Empty);
		}
	}
}
