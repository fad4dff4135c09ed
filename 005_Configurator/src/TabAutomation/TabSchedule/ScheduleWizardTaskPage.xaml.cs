using System.Windows;
using System.Windows.Controls;
using Gardalor;
using Gardalor.Action_;
using Gardalor.Config;
using Gardalor.Schedule;

namespace Configurator.TabAutomation.TabSchedule
{
    /// <summary>
    /// Страница настройки задачи в мастере настройки расписания
    /// </summary>
    public partial class ScheduleWizardTaskPage : IScheduleWizardPage
    {
        private ScheduleWizard _parentWizard;

        /// <summary>
        /// Конструктор страницы настройки задачи в мастере настройки расписания
        /// </summary>
        public ScheduleWizardTaskPage()
        {
            this.InitializeComponent();
        }

        /// <summary>
        /// Инициализация страницы
        /// </summary>
        /// <param name="parent">Мастер настройки расписания</param>
        /// <param name="chDef">Контроллер канала</param>
        /// <param name="actionHost">Хост действия (нужен для токенов параметров)</param>
        /// <param name="initTask">Задача, которая редактируется в мастере</param>
        /// <param name="actionSettingsControlFactory">Фабрика инициализации контролов выбора действий</param>
        /// <param name="pluginClientToolSet">Базовый набор элементов инструментария</param>
        public void Initialize(ScheduleWizard parent, SecChannel chDef, IActionHost actionHost, ScheduledTask initTask, IActionSettingsControlFactory actionSettingsControlFactory, IPluginClientToolSet pluginClientToolSet)
        {
            this._parentWizard = parent;
            this.TaskNameBox.Text = initTask.TaskName;
            this.TaskDescBox.Text = initTask.TaskDescription;
            // The "next" state is set from the loaded name, since TextChanged may not match the
            // state of a task name that was set before the handler was attached.
            this.CheckSettings();
        }

        /// <summary>
        /// Сохранение введённых в мастере значений в расписании
        /// </summary>
        /// <param name="outTask">Расписание</param>
        public void Apply(ref ScheduledTask outTask)
        {
            outTask.TaskName = this.TaskNameBox.Text;
            outTask.TaskDescription = this.TaskDescBox.Text;
        }

        /// <summary>
        /// Проверка возможности перехода к следующей странице
        /// </summary>
        private void CheckSettings()
        {
            // Only an empty name blocks the step; a name made of spaces passes.
            this._parentWizard.CanGoNextPage = !string.IsNullOrEmpty(this.TaskNameBox.Text);
        }

        /// <summary>
        /// Обработчик изменения текста в названии задачи
        /// </summary>
        /// <param name="sender">Название задачи</param>
        /// <param name="e">Параметры события</param>
        private void taskNameBox_TextChanged(object sender, TextChangedEventArgs e)
        {
            this.CheckSettings();
        }

        /// <summary>
        /// Обработчик скрытия/отображения страницы
        /// </summary>
        /// <param name="sender">Страница</param>
        /// <param name="e">Параметры события</param>
        private void UserControl_IsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            // Focus moves to the name box each time the page is shown, not when it is hidden.
            if ((bool)e.NewValue)
            {
                this.TaskNameBox.Focus();
            }
        }
    }
}
