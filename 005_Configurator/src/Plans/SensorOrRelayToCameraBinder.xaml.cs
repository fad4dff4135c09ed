/*
 * Lets the user bind a sensor or relay to a camera channel and give it a name and an input or
 * output number. The helper builds the binder control and fills it from the ref arguments. It
 * wraps the control in a titled template inside a resizable modal dialog. After the dialog is
 * confirmed, it reads the checked channel, the number and the name back into those arguments. The
 * control itself only filters what can be typed into the number box.
 */
using System;
using System.Globalization;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using Gardalor.Config;
using Gardalor.GUI;
using GLocalization;

namespace Configurator.Plans
{
    /// <summary>
    /// Контрол для биндинга триггера датчика или реле к каналу камеры
    /// </summary>
    public partial class SensorOrRelayToCameraBinder : UserControl
    {
        public SensorOrRelayToCameraBinder()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Checks every character with Char.IsNumber; an empty string passes, since All is true
        /// when there are no elements.
        /// </summary>
        private bool AreAllValidNumericChars(string str)
        {
            return str.All(Char.IsNumber);
        }

        private void NumberSelectorBox_PreviewTextInput(object sender, TextCompositionEventArgs e)
        {
            var combo = ((ComboBox)(sender));
            // Once the box already holds two or more characters, further typing is rejected.
            // Otherwise the typed text is kept only if all of it is numeric.
            if (combo.Text.Length > 1)
            {
                e.Handled = true;
                return;
            }
            e.Handled = !AreAllValidNumericChars(e.Text);
        }
    }

    /// <summary>
    /// Статический класс-хелпер для открытия диалоговых окон с настройками Биндинга датчика-реле к каналу камеры
    /// </summary>
    static class SensorOrRelayToCameraBinderHelper
    {
        /// <summary>
        /// Вывести модальное диалоговое окно для изменения настроек биндинга
        /// </summary>
        /// <param name="owner"></param>
        /// <param name="chConf">Конфиг всех каналов</param>
        /// <param name="elementTypeToAdjust">Тип элемента, т.е. Сенсор или реле</param>
        /// <param name="name">Имя элемена. Если имя не заполнено, то заполнится автоматически</param>
        /// <param name="channeldId">Айди привязанного камерного канала. Если камерного канала нет - вернется false</param>
        /// <param name="value">Номер сенсора(реле)</param>
        /// <returns>Код возврата диалогового окна: <see langword="true"/> если нажата кнопка "Сохранить"
        /// других вариантов закрытия диалогового окна нет, только через кнопку.</returns>
        public static bool ShowAdjustingDialog(Visual owner, ChannelsConfig chConf, ElementTypeToAdjust elementTypeToAdjust,
            ref string name, ref Guid channeldId, ref int value)
        {
            // The default name is written to the ref argument before the dialog opens, so the
            // caller sees it even when the method returns false.
            if (string.IsNullOrEmpty(name))
                name = elementTypeToAdjust == ElementTypeToAdjust.Sensor 
                    ? Localization.Strings.Configurator.SensorOrRelayToCameraBinder.NewSensor 
                    : Localization.Strings.Configurator.SensorOrRelayToCameraBinder.NewRelay;
            // Each label switches between sensor and relay texts. The number box starts with value
            // formatted in the invariant culture, e.g. 3 shows as "3".
            var realDialogContentControl = new SensorOrRelayToCameraBinder()
                                               {
                                                   NameTextBox = {Text = name},
                                                   NumberSelectorBox = {Text = value.ToString(CultureInfo.InvariantCulture)},
                                                   ChannelSelectionLabel =
                                                       {
                                                           Content =
                                                               elementTypeToAdjust == ElementTypeToAdjust.Sensor
                                                                   ? Localization.Strings.Configurator.SensorOrRelayToCameraBinder.SensorChannelToBind
                                                                   : Localization.Strings.Configurator.SensorOrRelayToCameraBinder.RelayChannelToBind
                                                       },
                                                   ValueLabel =
                                                       {
                                                           Content = elementTypeToAdjust == ElementTypeToAdjust.Sensor
                                                                         ? Localization.Strings.Configurator.SensorOrRelayToCameraBinder.AlarmInputNumber
                                                                         : Localization.Strings.Configurator.SensorOrRelayToCameraBinder.AlarmOutputNumber
                                                       }
                                               };
            // A lambda cannot capture a ref parameter, so the current id is first copied to a
            // local.
            var localId = channeldId;
            // The first predicate admits channels whose config has IsIOProcessingOn set; the
            // second is true only for the channel id passed in.
            realDialogContentControl.ChannelsTree.Initialize(chConf, g => chConf.GetChannel(g).IsIOProcessingOn,
                g => g == localId);
            
            var selectTemplateControl = new SelectActionTemplate()
                                            {
                                                Title =
                                                    elementTypeToAdjust == ElementTypeToAdjust.Sensor
                                                        ? Localization.Strings.Configurator.SensorOrRelayToCameraBinder.BindingSensorToChannel
                                                        : Localization.Strings.Configurator.SensorOrRelayToCameraBinder.BindingRelayToChannel,
                                                TemplateContent = realDialogContentControl
                                            };

            // Owner is the window that contains the owner visual, found by walking up from it.
            var dlg = new DialogWindow
                          {
                              MinWidth = 400,
                              MinHeight = 400,
                              Width = 600,
                              Height = 400,
                              WindowStartupLocation = WindowStartupLocation.CenterScreen,
                              SizeToContent = SizeToContent.Manual,
                              ResizeMode = ResizeMode.CanResize,
                              ShowInTaskbar = false,
                              Owner = owner.FindAncestor<Window>(),
                              IsCancelButtonVisible = true
                          };
            // The dialog takes the main window's title when both an application and a main window
            // exist; otherwise it keeps its own title.
            if (Application.Current != null && Application.Current.MainWindow != null)
                dlg.Title = Application.Current.MainWindow.Title;

            dlg.Background = selectTemplateControl.Background;
            dlg.AddWindowContent(selectTemplateControl);

            var result = dlg.ShowDialog();
            // ShowDialog returns a nullable bool. Null or false means the dialog was not
            // confirmed, and every ref argument except a defaulted name stays as passed in.
            if (result.HasValue && result.Value)
            {
                var secChGs = realDialogContentControl.ChannelsTree.GetCheckedSecChannelGuids();
                // Confirming with no channel checked shows an error and returns false without
                // writing the number, name or channel id.
                if (secChGs.Count == 0)
                {
                    McMessageBox.Show(owner,
                        elementTypeToAdjust == ElementTypeToAdjust.Sensor
                            ? Localization.Strings.Configurator.SensorOrRelayToCameraBinder.SensorChannelNotFoundErrorText
                            : Localization.Strings.Configurator.SensorOrRelayToCameraBinder.RelayChannelNotFoundErrorText
                        , Localization.Strings.Configurator.SensorOrRelayToCameraBinder.ChannelNotFoundErrorCaption);
                    return false;
                }

                int val;
                // Text that does not parse as an int, such as an empty box, gives 0.
                value = int.TryParse(realDialogContentControl.NumberSelectorBox.Text, out val) ? val : 0;

                name = realDialogContentControl.NameTextBox.Text;

                // When several channels are checked, only the first one is kept.
                channeldId = secChGs[0];
                return true;
            }
            return false;
        }
    }
}
