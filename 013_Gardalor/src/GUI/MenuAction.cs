using System;
using System.Runtime.InteropServices;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;

namespace Gardalor.GUI
{
    /// <summary>
    /// Класс для взаимодействия с меню и его действиями.
    /// </summary>
    public class MenuAction : MenuItem, IDisposable
    {
        #region Dependency Property

        /// <summary>
        /// Дополнительная информация, связанная с элементом
        /// </summary>
        public static readonly DependencyProperty AdditionalInfoProperty =
            DependencyProperty.Register("AdditionalInfo", typeof(object), typeof(MenuAction), new PropertyMetadata(null));

        /// <summary>
        /// Признак, что данный элемент подключен плагином.
        /// Если является подключенным плагином, то пара (GroupIndex, ItemIndex) не задаются.
        /// </summary>
        public static readonly DependencyProperty IsPluginProperty = 
            DependencyProperty.Register("IsPlugin", typeof(bool), typeof(MenuAction), new PropertyMetadata(false));

        /// <summary>
        /// Признак, что присутствует картинка, вместо стандартных частей меню.
        /// </summary>
        public static readonly DependencyProperty IsImageProperty =
            DependencyProperty.Register("IsImage", typeof(bool), typeof(MenuAction), new PropertyMetadata(false));

        /// <summary>
        /// Геометрия - представление иконки.
        /// </summary>
        public static readonly DependencyProperty PathImageProperty =
            DependencyProperty.Register("PathImage", typeof(Geometry), typeof(MenuAction), new PropertyMetadata(null));

        /// <summary>
        /// The brush that the icon geometry is painted with.
        /// </summary>
        public static readonly DependencyProperty PathBrushProperty =
            DependencyProperty.Register("PathBrush", typeof(Brush), typeof(MenuAction), new PropertyMetadata(null));

        /// <summary>
        /// Признак, что проигрывание архива вообще возможно.
        /// Выставляется в противоположность webViewer'у.
        /// Нужен для закрытия архива при переключении на рабочий стол.
        /// </summary>
        public static readonly DependencyProperty IsPluginArchiveAvailableProperty =
            DependencyProperty.Register("IsPluginArchiveAvailable", typeof(bool), typeof(MenuAction), new PropertyMetadata(false));
        #endregion

        #region Properties

        /// <summary>
        /// Дополнительная информация, связанная с элементом
        /// </summary>
        public object AdditionalInfo
        {
            get { return GetValue(AdditionalInfoProperty); }
            set { SetValue(AdditionalInfoProperty, value); }
        }

        /// <summary>
        /// Признак, что данный элемент подключен плагином.
        /// Если является подключенным плагином, то пара (GroupIndex, ItemIndex) не задаются.
        /// </summary>
        public bool IsPlugin
        {
            get { return (bool)GetValue(IsPluginProperty); }
            set { SetValue(IsPluginProperty, value); }
        }

        /// <summary>
        /// Признак, что присутствует картинка, вместо стандартных частей меню.
        /// </summary>
        public bool IsImage
        {
            get { return (bool)GetValue(IsImageProperty); }
            set { SetValue(IsImageProperty, value); }
        }

        /// <summary>
        /// Геометрия - представление иконки.
        /// </summary>
        public Geometry PathImage
        {
            get { return (Geometry)GetValue(PathImageProperty); }
            set { SetValue(PathImageProperty, value); }
        }

        /// <summary>
        /// The brush that the icon geometry is painted with.
        /// </summary>
        public Brush PathBrush
        {
            get { return (Brush)GetValue(PathBrushProperty); }
            set { SetValue(PathBrushProperty, value); }
        }

        /// <summary>
        /// Признак, что проигрывание архива вообще возможно.
        /// Выставляется в противоположность webViewer'у.
        /// Нужен для закрытия архива при переключении на рабочий стол.
        /// </summary>
        public bool IsPluginArchiveAvailable
        {
            get { return (bool)GetValue(IsPluginArchiveAvailableProperty); }
            set { SetValue(IsPluginArchiveAvailableProperty, value); }
        }

        /// <summary>
        /// Each read builds a new RelayCommand bound to ShowChilds, so bindings get a fresh object
        /// with the same behavior as Command.
        /// </summary>
        public ICommand MainCommand
        {
            get { return new RelayCommand(ShowChilds); }
        }

        public IMenuActionBehavior Behavior { get; set; }

        /// <summary>Set (after PathImage and PathBrush), shows the geometry as the item's icon.</summary>
        public bool IsNeedAddPathImageToMenuAction
        {
            get { return Icon != null; }
            set { Icon = value && PathImage != null ? new System.Windows.Shapes.Path { Data = PathImage, Fill = PathBrush, Stretch = Stretch.Uniform, Width = 12, Height = 12 } : null; }
        }

        public Guid ChannelId { get; set; }

        public bool Init;
        #endregion

        /// <summary>
        /// Cleared by Dispose, so subscribers held by this delegate are released when the item is
        /// disposed.
        /// </summary>
        public Action ValueChanged;

        /// <summary>
        /// Cleared by Dispose together with ValueChanged.
        /// </summary>
        public Action<MenuAction> WantNewValue;

        /// <summary>
        /// Readonly and set only by the index constructor; the behavior-only constructor leaves it
        /// 0, which is the case for plugin items.
        /// </summary>
        public readonly int GroupIndex;

        /// <summary>
        /// Defaults to int.MaxValue - 1, the same value as MenuActionGroups.Other.
        /// </summary>
        public readonly int ItemIndex;

        public int IconIndex = 20;

        /// <summary>
        /// Конструктор.
        /// </summary>
        public MenuAction(IMenuActionBehavior behavior = null)
        {
            Behavior = behavior;

            // Clicking the item opens its context menu; the parameter is passed but ShowChilds
            // ignores it.
            Command = new RelayCommand(ShowChilds);
            CommandParameter = this;
        }

        /// <summary>
        /// Конструктор.
        /// </summary>
        /// <param name="groupIndex"></param>
        /// <param name="itemIndex"></param>
        public MenuAction(int groupIndex, int itemIndex = int.MaxValue - 1, IMenuActionBehavior behavior = null)
            : this(behavior)
        {
            GroupIndex = groupIndex;
            ItemIndex = itemIndex;
        }

        /// <summary>
        /// Does nothing when no ContextMenu is attached, so items without children are inert on
        /// click.
        /// </summary>
        private void ShowChilds(object o)
        {
            if (ContextMenu != null)
                ContextMenu.IsOpen = true;
        }

        /// <summary>
        /// Only the two callback fields are dropped; Behavior, ChannelId and dependency property
        /// values stay set, and the item remains usable as a MenuItem.
        /// </summary>
        public void Dispose()
        {
            ValueChanged = null;
            WantNewValue = null;
        }
    }
}
