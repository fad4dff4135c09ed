using GUISDK;
using GUISDK.SidePanel;
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using Gardalor.GUI;

namespace CalviRa
{
	/// <summary>
	/// Логика взаимодействия для McmToolPanelButton.xaml
	/// </summary>
	public partial class McmToolPanelButton : UserControl, ISidePanelButton
	{
		#region Dependency properties

		public static readonly DependencyProperty ImageVisibilityProperty = DependencyProperty.Register(
			"ImageVisibility", typeof(System.Windows.Visibility), typeof(McmToolPanelButton),
			new FrameworkPropertyMetadata(System.Windows.Visibility.Collapsed, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault));

		public static readonly DependencyProperty IsSelectedProperty = DependencyProperty.Register(
			"IsSelected", typeof(bool), typeof(McmToolPanelButton),
			new FrameworkPropertyMetadata(false, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault));

		/// <summary>
		/// Registered with ToolPanelButton as its owner type, unlike the two properties above.
		/// </summary>
		public static readonly DependencyProperty IsShortcutViewProperty = DependencyProperty.Register(
			"IsShortcutView", typeof(bool), typeof(ToolPanelButton),
			new FrameworkPropertyMetadata(false, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault));

		#endregion Dependency properties

		#region Public properties

		/// <summary>
		/// Видимость иконки
		/// </summary>
		public System.Windows.Visibility ImageVisibility
		{
		get { return (System.Windows.Visibility)GetValue(ImageVisibilityProperty); }
			set { SetValue(ImageVisibilityProperty, value); 
			}
		}

		/// <summary>
		/// Флаг выбранности кнопки
		/// </summary>
		public bool IsSelected
		{
			get
			{
				return (bool)GetValue(IsSelectedProperty);
			}
			set
			{
				SetValue(IsSelectedProperty, value);
			}
		}

		/// <summary>
		/// Флаг укороченного вида
		/// </summary>
		public bool IsShortcutView
		{
			get
			{
				return (bool)GetValue(IsShortcutViewProperty);
			}
			set
			{
				SetValue(IsShortcutViewProperty, value);
			}
		}



		/// <summary>
		/// Текст кнопки
		/// </summary>
		public string Text { get; set; }

		/// <summary>
		/// Завершающаяся ли кнопка путем отключения
		/// </summary>
		public virtual bool CanUnselect
		{
			get { return false; }
		}


		/// <summary>
		/// Происходит, когда пользователь кликнул по кнопке.
		/// </summary>
		public event Action SelectedByUser;

		#endregion

		#region Protected properties

		/// <summary>
		/// Нужно ли растягивать жадной кнопке содержимое самостоятельно
		/// </summary>
		protected virtual bool UseHorizontalAligmentStretch
		{
			get
			{
				return false;
			}
		}

		/// <summary>
		/// Получить контрол при необходимости
		/// </summary>
		protected IUndockableContent ContentInstance { get; private set; }

		/// <summary>
		/// Делать или нет контрол свойство с расположением контрола около кнопки
		/// По умолчанию - нет
		/// </summary>
		protected virtual bool PlaceContentAboutButton
		{
			get { return false; }
		}

		#endregion

		#region constructor and destructor

		public McmToolPanelButton(string text, Geometry image)
		{
			InitializeComponent();
			Text = text;
			if (image != null)
			{
				ImagePath.Data = image;
				ImageVisibility = System.Windows.Visibility.Visible;
			}
			// Fixed width of 295 regardless of the text or the image.
			Width = 295;
			MouseDown += OnMouseDown;
		}

		public McmToolPanelButton(string text) : this(text, null)
		{
		}

		public virtual void Dispose()
		{
			IsSelected = false;
			SelectedByUser = null;
			MouseDown -= OnMouseDown;
			// Disposes the cached content while tolerating null; the reference itself is kept, not
			// cleared.
			using (ContentInstance)
			{
			}
		}

		#endregion

		/// <summary>
		/// Используется для контрола, который необходимо выводить
		/// </summary>
		/// <returns></returns>
		public ICloseableContent GetContent()
		{
			var contentNew = TryGetContentInternal();
			// A null result or the same instance keeps the current content; the handler is
			// reattached either way.
			if (contentNew == null || ContentInstance == contentNew)
			{
				AddDetachedEvent(ContentInstance);
				return ContentInstance;
			}
			ContentInstance = contentNew;
			AddDetachedEvent(ContentInstance);
			return ContentInstance;
		}

		// Позволяет реагировать на изменение размеров
		#region Not implemented interface methods

		void ISidePanelButton.OnResizedSidePanel(SizeChangedEventArgs sizeChangedEventArgs)
		{
		}

		#endregion Not implemented interface methods

		/// <summary>
		/// Отдать превью контрол
		/// </summary>
		/// <returns>Возвращают контрол</returns>
		protected virtual IUndockableContent TryGetContentInternal()
		{
			return null;
		}

		private void AddDetachedEvent(IUndockableContent undockableContent)
		{
			if (undockableContent != null && undockableContent.IsUndockable)
			{
				// Unsubscribing first means repeated GetContent calls leave exactly one handler.
				undockableContent.Undocked -= OnContentUndocked;
				undockableContent.Undocked += OnContentUndocked;
			}
		}

		#region Instance methods

		private void OnMouseDown(object sender, MouseButtonEventArgs mouseButtonEventArgs)
		{
			SelectedByUser?.Invoke();
		}

		private void OnContentUndocked()
		{
			// Once content is undocked it is disposed and dropped, so the next GetContent builds a
			// fresh instance.
			ContentInstance.Dispose();
			ContentInstance = null;
		}

		#endregion Instance methods
	}
}
