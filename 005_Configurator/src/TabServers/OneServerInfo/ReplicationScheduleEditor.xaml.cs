using System;
using System.Diagnostics.CodeAnalysis;
using System.Globalization;
using System.Windows;
using System.Windows.Controls;
using Gardalor.Config;
using GUISDK.GuiEngine;

namespace Configurator.TabServers.OneServerInfo
{
    /// <summary>
    /// Представление для редактирования расписания репликации.
    /// </summary>
    [SuppressMessage("ReSharper", "MemberCanBePrivate.Global")]
    [SuppressMessage("ReSharper", "UnusedAutoPropertyAccessor.Global")]
    [SuppressMessage("ReSharper", "UnusedMember.Global")]
    [SuppressMessage("ReSharper", "UnusedMember.Local")]
    public partial class ReplicationScheduleEditor : UserControl
    {

        #region Fields

        /// <summary>
        /// Ссылка на модель представления расписания репликации.
        /// </summary>
        private ReplicationScheduleEditorVm _replicationScheduleEditorVm;

        /// <summary>
        /// Флаг, блокирующий обратное обновление модели представления при обновлении ее представлением.
        /// </summary>
        private bool _isUpdating;

        #endregion

        #region Constructor

        public ReplicationScheduleEditor()
        {
            InitializeComponent();

            // Both archive fields share one handler, so the viewing-hours check reruns whichever
            // of the two is edited.
            HourTextBox.TextChanged += OnTextBoxTextChanged;
            DaysTextBox.TextChanged += OnTextBoxTextChanged;
        }

        #endregion

        #region Methods

        /// <summary>
        /// Обработчик события отметки checkBox для установки различного расписания
        /// по дням недели. Изменяет ComboBox на выбор расписания для определенного
        /// дня недели.
        /// </summary>
        /// <param name="sender">Объект, вызвавший событие.</param>
        /// <param name="e">Аргументы события.</param>
        private void IsNotOneShedulerForAllDaysOfWeak_Checked(object sender, RoutedEventArgs e)
        {
            // Index -1 makes the editor show and write the common schedule fields (StartTime,
            // MaxDurationInHoursD) instead of a weekday's. The null check covers Checked firing
            // during InitializeComponent, before DaysComboBox has been created.
            if (DaysComboBox != null)
            {
                DaysComboBox.SelectedIndex = -1;
            }
        }

        /// <summary>
        /// Обработчик события снятия отметки checkBox для установки различного расписания
        /// по дням недели. Изменяет ComboBox на выбор расписания для определенного
        /// дня недели.
        /// </summary>
        /// <param name="sender">Объект, вызвавший событие.</param>
        /// <param name="e">Аргументы события.</param>
        private void IsNotOneShedulerForAllDaysOfWeak_Unchecked(object sender, RoutedEventArgs e)
        {
            if (DaysComboBox != null)
            {
                // Leaving the per-day mode selects index 0, so the editor shows the first
                // weekday's fields (StartTime1, MaxDurationInHoursD1).
                DaysComboBox.SelectedIndex = 0;
            }
        }

        /// <summary>
        /// Обработчик события выбора расписания для определенного дня недели. Изменяет отображаемое
        /// расписание для выбранного дня недели исходя из текущего индекса ComboBox.
        /// </summary>
        /// <param name="sender">Объект, вызвавший событие.</param>
        /// <param name="e">Аргументы события.</param>
        private void DaysComboBox_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (_replicationScheduleEditorVm == null)
            {
                return;
            }

            ReplicationSheduler replicationSheduler = _replicationScheduleEditorVm.ReplicationSheduler;

            // Setting the controls below raises ValueChanged and TextChanged. While the flag is
            // set, UpdateReplicationSettings returns early, so values read from one day are not
            // written back into the model half-loaded.
            _isUpdating = true;
            // Index -1 maps to the common fields and indexes 0..6 map to the fields suffixed 1..7.
            // Any other index changes nothing on screen.
            if (DaysComboBox.SelectedIndex < 0)
            {
                StartTime.Value = replicationSheduler.StartTime;
                MaxDurationInHoursD.Text =
                    replicationSheduler.MaxDurationInHoursD.ToString(CultureInfo.InvariantCulture);
            }
            else if (DaysComboBox.SelectedIndex == 0)
            {
                StartTime.Value = replicationSheduler.StartTime1;
                MaxDurationInHoursD.Text =
                    replicationSheduler.MaxDurationInHoursD1.ToString(CultureInfo.InvariantCulture);
            }
            else if (DaysComboBox.SelectedIndex == 1)
            {
                StartTime.Value = replicationSheduler.StartTime2;
                MaxDurationInHoursD.Text =
                    replicationSheduler.MaxDurationInHoursD2.ToString(CultureInfo.InvariantCulture);
            }
            else if (DaysComboBox.SelectedIndex == 2)
            {
                StartTime.Value = replicationSheduler.StartTime3;
                MaxDurationInHoursD.Text =
                    replicationSheduler.MaxDurationInHoursD3.ToString(CultureInfo.InvariantCulture);
            }
            else if (DaysComboBox.SelectedIndex == 3)
            {
                StartTime.Value = replicationSheduler.StartTime4;
                MaxDurationInHoursD.Text =
                    replicationSheduler.MaxDurationInHoursD4.ToString(CultureInfo.InvariantCulture);
            }
            else if (DaysComboBox.SelectedIndex == 4)
            {
                StartTime.Value = replicationSheduler.StartTime5;
                MaxDurationInHoursD.Text =
                    replicationSheduler.MaxDurationInHoursD5.ToString(CultureInfo.InvariantCulture);
            }
            else if (DaysComboBox.SelectedIndex == 5)
            {
                StartTime.Value = replicationSheduler.StartTime6;
                MaxDurationInHoursD.Text =
                    replicationSheduler.MaxDurationInHoursD6.ToString(CultureInfo.InvariantCulture);
            }
            else if (DaysComboBox.SelectedIndex == 6)
            {
                StartTime.Value = replicationSheduler.StartTime7;
                MaxDurationInHoursD.Text =
                    replicationSheduler.MaxDurationInHoursD7.ToString(CultureInfo.InvariantCulture);
            }
            _isUpdating = false;
        }

        /// <summary>
        /// Обработчик события изменения ссылки на модель представления.
        /// </summary>
        /// <param name="sender">Объект, вызвавший событие.</param>
        /// <param name="e">Аргументы события.</param>
        private void OnDataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            // A DataContext of another type leaves the field null, and then every handler returns
            // without touching the model.
            _replicationScheduleEditorVm = DataContext as ReplicationScheduleEditorVm;
            // Reapplies the combo selection for the new model, then DaysComboBox_SelectionChanged
            // reloads the displayed fields from that model even if the index did not change.
            if (IsNotOneShedulerForAllDaysOfWeak != null)
            {
                if (IsNotOneShedulerForAllDaysOfWeak.IsChecked == true)
                {
                    if (DaysComboBox != null)
                    {
                        DaysComboBox.SelectedIndex = -1;
                    }
                }
                else
                {
                    if (DaysComboBox != null)
                    {
                        DaysComboBox.SelectedIndex = 0;
                    }
                }
                if (DaysComboBox != null)
                {
                    DaysComboBox_SelectionChanged(DaysComboBox, null);
                }
            }
        }

        /// <summary>
        /// Обработчик события изменения значения времени старта репликации системы.
        /// </summary>
        /// <param name="sender">Объект, вызвавший событие.</param>
        /// <param name="e">Аргументы события. Тип <see cref="EventArgs"/>.</param>
        private void OnStartTimeValueChanged(object sender, EventArgs e)
        {
            UpdateReplicationSettings();
        }

        /// <summary>
        /// Обработчик события изменения продолжительности репликации системы.
        /// </summary>
        /// <param name="sender">Объект, вызвавший событие.</param>
        /// <param name="e">Аргументы события. Тип <see cref="TextChangedEventArgs"/>.</param>
        private void OnMaxDurationInHoursDTextChanged(object sender, TextChangedEventArgs e)
        {
            UpdateReplicationSettings();
        }

        /// <summary>
        /// Метод обновляет настройки репликации исходя из того, какие настройки замены и период действия репликации
        /// каждого дня недели отображены на форме.
        /// </summary>
        private void UpdateReplicationSettings()
        {
            if (_replicationScheduleEditorVm == null || MaxDurationInHoursD.Text == string.Empty || _isUpdating)
            {
                return;
            }

            ReplicationSheduler replicationSheduler = _replicationScheduleEditorVm.ReplicationSheduler;
            double maxDuration;
            if (!double.TryParse(MaxDurationInHoursD.Text, NumberStyles.Float, CultureInfo.InvariantCulture, out maxDuration)
                && !double.TryParse(MaxDurationInHoursD.Text, NumberStyles.Float, CultureInfo.CurrentCulture, out maxDuration))
            {
                return;
            }
            // The index chooses which set of fields receives the values, using the same mapping as
            // DaysComboBox_SelectionChanged. The two methods must stay in step.
            if (DaysComboBox.SelectedIndex < 0)
            {
                replicationSheduler.StartTime = Convert.ToDateTime(StartTime.Value);
                replicationSheduler.MaxDurationInHoursD = maxDuration;
            }
            else if (DaysComboBox.SelectedIndex == 0)
            {
                replicationSheduler.StartTime1 = Convert.ToDateTime(StartTime.Value);
                replicationSheduler.MaxDurationInHoursD1 = maxDuration;
            }
            else if (DaysComboBox.SelectedIndex == 1)
            {
                replicationSheduler.StartTime2 = Convert.ToDateTime(StartTime.Value);
                replicationSheduler.MaxDurationInHoursD2 = maxDuration;
            }
            else if (DaysComboBox.SelectedIndex == 2)
            {
                replicationSheduler.StartTime3 = Convert.ToDateTime(StartTime.Value);
                replicationSheduler.MaxDurationInHoursD3 = maxDuration;
            }
            else if (DaysComboBox.SelectedIndex == 3)
            {
                replicationSheduler.StartTime4 = Convert.ToDateTime(StartTime.Value);
                replicationSheduler.MaxDurationInHoursD4 = maxDuration;
            }
            else if (DaysComboBox.SelectedIndex == 4)
            {
                replicationSheduler.StartTime5 = Convert.ToDateTime(StartTime.Value);
                replicationSheduler.MaxDurationInHoursD5 = maxDuration;
            }
            else if (DaysComboBox.SelectedIndex == 5)
            {
                replicationSheduler.StartTime6 = Convert.ToDateTime(StartTime.Value);
                replicationSheduler.MaxDurationInHoursD6 = maxDuration;
            }
            else if (DaysComboBox.SelectedIndex == 6)
            {
                replicationSheduler.StartTime7 = Convert.ToDateTime(StartTime.Value);
                replicationSheduler.MaxDurationInHoursD7 = maxDuration;
            }
        }

        /// <summary>
        /// Метод нужен для обновления визуального представления данных о количестве дней хранения записей в архиве
        /// и о количестве часов на просмотр записей в календаре для лицензиаров в случае, когда заполнены оба поля (количество 
        /// дней хранения записей в архиве и количество часов на просмотр календаря). В этом случае выводить сообщение о неверно 
        /// заполненных полях или нет.
        /// </summary>
        /// <param name="sender">Объект, вызвавший событие.</param>
        /// <param name="e">Аргументы события. Тип <see cref="TextChangedEventArgs"/>.</param>
        private void OnTextBoxTextChanged(object sender, TextChangedEventArgs e)
        {
            // The check runs only when both fields are filled, so clearing either field leaves the
            // red border and warning in their last state.
            if (!string.IsNullOrEmpty(DaysTextBox.Text) && !string.IsNullOrEmpty(HourTextBox.Text))
            {
                // Commas become dots so that, for example, "1,5" parses as 1.5 under the invariant
                // culture, whatever the current culture's decimal separator is.
                var daysString = DaysTextBox.Text.Replace(',', '.');
                var hourString = HourTextBox.Text.Replace(',', '.');

                // Archive days are converted to hours before comparing. For example, 2 days = 48
                // h, so 50 viewing hours triggers the warning and 48 does not.
                double days;
                double hours;
                if (!double.TryParse(daysString, NumberStyles.Float, CultureInfo.InvariantCulture, out days)
                    || !double.TryParse(hourString, NumberStyles.Float, CultureInfo.InvariantCulture, out hours))
                {
                    return;
                }
                var daysInHours = days * 24;

                if (daysInHours < hours)
                {
                    Border.BorderThickness = new Thickness(1);

                    TextBlock.Visibility = Visibility.Visible;

                }
                else
                {
                    Border.BorderThickness = new Thickness(0);

                    TextBlock.Visibility = Visibility.Hidden;
                }
            }
        }
        #endregion
    }
}
