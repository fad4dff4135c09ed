/*
 * Maintains the ordered list of actions of a scheduled task inside the schedule wizard. Initialize
 * takes the task's own action list and builds a parallel collection of view-model items for the
 * list box, one per action at the same index. The add, delete, move and edit handlers change both
 * collections together so that the two stay aligned by index. Each item gets a fresh Guid, which
 * the row buttons carry in their Tag and which the handlers use to find the item. After adds,
 * deletes and moves the first/last flags are recomputed, and the wizard's next-page permission
 * depends on whether any action remains.
 */
namespace Configurator.TabAutomation.TabSchedule
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Input;
    using Gardalor;
    using Gardalor.Action_;
    using Gardalor.Config;
    using Gardalor.GUI;
    using Gardalor.Schedule;
    using GUISDK.Controls;

    /// <summary>
    /// Страница выбора действий в мастере настройки расписания
    /// </summary>
    public partial class ScheduleWizardActionsPage : IScheduleWizardPage
    {
        private ScheduleWizard _parentWizard;
        /// <summary>
        /// Holds the same list object as the task's Actions, so add, delete, swap and replace
        /// change the task's list directly even before Apply assigns it back.
        /// </summary>
        private List<IAction> _actionsList;
        private IActionHost _actionHost;
        private IActionSettingsControlFactory _actionSettingsControlFactory;
        private IPluginClientToolSet _pluginClientToolSet;
        private SecChannel _chDef;

        /// <summary>
        /// Конструктор страницы выбора действий в мастере настройки расписания
        /// </summary>
        public ScheduleWizardActionsPage()
        {
            this.InitializeComponent();
            // The list box binds to this collection, so adding, removing or inserting items
            // updates the view without extra calls.
            this.Items = new System.Collections.ObjectModel.ObservableCollection<ActionItemVm>();
            this.ActionsListBox.ItemsSource = this.Items;
        }

        /// <summary>
        /// Коллекция элементов страницы
        /// </summary>
        public System.Collections.ObjectModel.ObservableCollection<ActionItemVm> Items { get; }

        /// <summary>
        /// Инициализация мастера настройки расписания
        /// </summary>
        /// <param name="parent">Мастер настройки расписания</param>
        /// <param name="chDef">Контроллер канала</param>
        /// <param name="actionHost">Хост действия (нужен для токенов параметров)</param>
        /// <param name="initTask">Задача, которая редактируется в мастере</param>
        /// <param name="actionSettingsControlFactory">Фабрика инициализации контролов выбора действий</param>
        /// <param name="pluginClientToolSet">Базовый набор элементов инструментария</param>
        public void Initialize(ScheduleWizard parent, SecChannel chDef, IActionHost actionHost, ScheduledTask initTask, IActionSettingsControlFactory actionSettingsControlFactory, IPluginClientToolSet pluginClientToolSet)
        {
            this._actionSettingsControlFactory = actionSettingsControlFactory;
            this._parentWizard = parent;
            // Only the reference is taken: index i here must always match index i in Items,
            // because delete and swap address both lists by the same index.
            this._actionsList = initTask.Actions;
            this._actionHost = actionHost;
            this._pluginClientToolSet = pluginClientToolSet;
            this._chDef = chDef;
            this.Items.Clear();
            foreach (IAction action in this._actionsList)
            {
                // The display name is looked up by the action type's GUID in the plugin manager's
                // server action types, and a non-empty description is shown in brackets, e.g.
                // "nightly" becomes "[nightly]". The new Guid is the key the row buttons use to
                // find this item.
                var newItem = new ActionItemVm
                {
                    Name = PluginManager.Instance.ServerActionTypes[action.GetType().GUID].Name,
                    Description = string.IsNullOrEmpty(action.Description)
                        ? string.Empty
                        : "[" + action.Description + "]",
                    Action = action,
                    Id = Guid.NewGuid()
                };
                this.Items.Add(newItem);
            }

            // Runs after all items are added so that only the final first and last items get the
            // flags, and CheckSettings then allows the next page only if the task already has
            // actions.
            this.ReInitActionsList();
            this.CheckSettings();
        }

        /// <summary>
        /// Сохранение введённых в мастере значений в расписании
        /// </summary>
        /// <param name="outTask">Расписание</param>
        public void Apply(ref ScheduledTask outTask) => outTask.Actions = this._actionsList;

        /// <summary>
        /// Обновление признаков первого и последнего действия
        /// </summary>
        private void ReInitActionsList()
        {
            // Flags are cleared on every item first, because after a move or delete a former first
            // or last item would otherwise keep its flag.
            foreach (ActionItemVm i in this.Items)
            {
                i.IsLastElement = false;
                i.IsFirstElement = false;
            }

            if (this.Items.Count <= 0)
            {
                return;
            }

            // With a single item, both flags are set on that same item.
            this.Items.First().IsFirstElement = true;
            this.Items.Last().IsLastElement = true;
        }

        /// <summary>
        /// Обработчик нажатия на кнопку "Добавить"
        /// </summary>
        /// <param name="sender">Кнопка</param>
        /// <param name="e">Параметры события</param>
        private void bAddAction_Click(object sender, RoutedEventArgs e)
        {
            // Passing null as the last argument opens the selector without an existing action,
            // unlike the edit handler, which passes the action being edited.
            var actionSelectorWindow = new ScheduleActionSelector(
                this._actionHost,
                this._chDef,
                this._pluginClientToolSet,
                this._actionSettingsControlFactory,
                null) {Owner = GUIcommon.FindActiveWindow()};
            if (actionSelectorWindow.ShowDialog() == true)
            {
                IAction newAction = actionSelectorWindow.Result;
                // The action goes to the end of the task list and the item to the end of Items,
                // which keeps the indexes of the two collections matching.
                this._actionsList.Add(newAction);
                var newItem = new ActionItemVm
                {
                    Id = Guid.NewGuid(),
                    Name = PluginManager.Instance.ServerActionTypes[newAction.GetType().GUID].Name,
                    Description = string.IsNullOrEmpty(newAction.Description) ? string.Empty : "[" + newAction.Description + "]",
                    Action = newAction
                };

                this.Items.Add(newItem);
            }

            // Runs whether or not the dialog was confirmed; on cancel it only reapplies the
            // current state.
            this.ReInitActionsList();
            this.CheckSettings();
        }

        /// <summary>
        /// Проверка возможности перехода к следующей странице
        /// </summary>
        private void CheckSettings()
        {
            // The parent is null until Initialize has run, so this check is what lets the method
            // be called before then.
            if (this._parentWizard != null)
            {
                this._parentWizard.CanGoNextPage = this._actionsList.Count > 0;
            }
        }

        /// <summary>
        /// Обработчик нажатия на кнопку "Удалить" для действия
        /// </summary>
        /// <param name="sender">Кнопка</param>
        /// <param name="e">Параметры события</param>
        private void bDelActions_Click(object sender, RoutedEventArgs e)
        {
            if (!(sender is Button btn))
            {
                return;
            }

            // The row buttons carry the item's Guid in their Tag. If no item matches, IndexOf
            // returns -1 and the removal below is skipped.
            ActionItemVm item = this.Items.FirstOrDefault(a => a.Id == (Guid)btn.Tag);
            var idx = this.Items.IndexOf(item);
            if (idx >= 0)
            {
                ActionItemVm isa = this.Items.ElementAt(idx);
                // Removes from the task list by the same index as the item, which relies on the
                // two collections being in step.
                this._actionsList.RemoveAt(idx);
                this.Items.Remove(isa);
                this.CheckSettings();
            }

            this.ReInitActionsList();
        }

        /// <summary>
        /// Обмен мест местами действий
        /// </summary>
        /// <param name="from">Из какого индекса перемещается</param>
        /// <param name="to">В какой индекс перемещается</param>
        private void SwapItems(int from, int to)
        {
            object tempObject;

            // Swaps the two actions through a temporary. For example, from 2 to 1 turns [A, B, C]
            // into [A, C, B].
            tempObject = this._actionsList[to];
            this._actionsList[to] = this._actionsList[from];
            this._actionsList[from] = (IAction)tempObject;

            // Removes the item and reinserts it at the target. For the neighbouring indexes used
            // by the move handlers this has the same result as the swap above, e.g. removing index
            // 2 from [a, b, c] and inserting it at 1 gives [a, c, b].
            ActionItemVm item = this.Items.ElementAt(from);
            this.Items.RemoveAt(from);
            this.Items.Insert(to, item);

            this.ReInitActionsList();
        }

        /// <summary>
        /// Обработчик нажатия на кнопку "Вверх" для действия
        /// </summary>
        /// <param name="sender">Кнопка</param>
        /// <param name="e">Параметры события</param>
        private void bMoveUp_Click(object sender, RoutedEventArgs e)
        {
            if (!(sender is Button btn))
            {
                return;
            }

            ActionItemVm item = this.Items.FirstOrDefault(a => a.Id == (Guid)btn.Tag);
            var idx = this.Items.IndexOf(item);
            // The first item cannot move up, so this stops an index of -1 from reaching SwapItems.
            if (idx == 0)
            {
                return;
            }
            
            this.SwapItems(idx, idx - 1);
            this.ReInitActionsList();
        }

        /// <summary>
        /// Обработчик нажатия на кнопку "Вниз" для действия
        /// </summary>
        /// <param name="sender">Кнопка</param>
        /// <param name="e">Параметры события</param>
        private void bMoveDown_Click(object sender, RoutedEventArgs e)
        {
            if (!(sender is Button btn))
            {
                return;
            }

            ActionItemVm item = this.Items.FirstOrDefault(a => a.Id == (Guid)btn.Tag);
            var idx = this.Items.IndexOf(item);
            // The last item cannot move down, so idx + 1 never goes past the end.
            if (idx == this.Items.Count - 1)
            {
                return;
            }

            this.SwapItems(idx, idx + 1);
            this.ReInitActionsList();
        }

        /// <summary>
        /// Обработчик нажатия на кнопку "Редактировать" для действия
        /// </summary>
        /// <param name="sender">Кнопка</param>
        /// <param name="e">Параметры события</param>
        private void bEditAction_Click(object sender, RoutedEventArgs e)
        {
            if (!(sender is Button btn))
            {
                return;
            }

            // Unlike move up and move down, a missing item is checked for here before its action
            // is read.
            ActionItemVm actionItemVm = this.Items.FirstOrDefault(a => a.Id == (Guid)btn.Tag);
            if (actionItemVm == null)
            {
                return;
            }

            IAction oldAction = actionItemVm.Action;
            var actionSelectorWindow = new ScheduleActionSelector(
                this._actionHost,
                this._chDef,
                this._pluginClientToolSet,
                this._actionSettingsControlFactory,
                oldAction);
            if (actionSelectorWindow.ShowDialog() == true)
            {
                IAction newAction = actionSelectorWindow.Result;
                actionItemVm.Name = PluginManager.Instance.ServerActionTypes[newAction.GetType().GUID].Name;
                actionItemVm.Description = string.IsNullOrEmpty(newAction.Description) ? string.Empty : "[" + newAction.Description + "]";
                // This has to run before the item's Action is replaced, because the old action is
                // what locates the position in the task list. Replacing in place keeps the
                // action's order unchanged.
                this._actionsList[this._actionsList.IndexOf(actionItemVm.Action)] = newAction;
                actionItemVm.Action = newAction;
                // The list box view is rebuilt so that it shows the item's changed name and
                // description.
                this.ActionsListBox.Items.Refresh();
            }

            this.CheckSettings();
        }

        /// <summary>
        /// Обработчик двойного нажатия мышью в списке действий
        /// </summary>
        /// <param name="sender">Контрол списка</param>
        /// <param name="e">Параметры события</param>
        private void actionsListBox_MouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            // The list box is passed on as the sender, so the handler's button check and Tag
            // lookup run against it.
            this.bEditAction_Click(sender, new RoutedEventArgs());
        }
    }
}
