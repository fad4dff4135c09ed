/*
 * Hosts the plans editing tab. It shows a tree of nested floor plans, each stored as a Plan in
 * CommonConfig.Plans, next to PlansImageEditor, which draws the selected plan with its cameras,
 * sensors and relays. Initialize must run first: it makes sure index 0 is a root plan with an
 * empty Guid, builds the tree and opens the first real plan. Tree selection, rename and
 * context-menu events lead to saving the plan being left and loading the next one. Drags from the
 * channel grid place cameras on the canvas, and drags inside the tree move plans to a new parent.
 * The current plan is tracked both as a list index and as a tree id, and SetCurrentPlanIdInTree
 * keeps the two in step.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using Gardalor;
using Gardalor.Config;
using Gardalor.GUI;
using Gardalor.RealTimeFrameProviding;
using GUISDK;
using GUISDK.Controls;
using GUISDK.Helpers;
using Microsoft.Win32;
using Configurator.TabPlans;
using Strings = Localization.Strings;

namespace Configurator.TabPlans
{
    public partial class PlansEditor : IPlansImageEditorHost
    {
        /// <summary>
        /// Shared configuration that holds the plan list; every handler reads and changes it in
        /// place, so it is null until Initialize runs.
        /// </summary>
        CommonConfig _commonConfig;
        ChannelsConfig _chConf;
        /// <summary>
        /// When true, PlansTreeSelectedItemChanged ignores selection changes, so rebuilding the
        /// tree or deleting a branch does not save or load plans along the way.
        /// </summary>
        bool _loading;
        /// <summary>
        /// Set once a tree drag has started for the current mouse press; DropList_Drop only acts on
        /// drops while it is set and clears it.
        /// </summary>
        private bool _dragPlan;
        /// <summary>
        /// Index into _commonConfig.Plans of the plan shown in the editor.
        /// </summary>
        int _currentPlanNumber;//планы с единицы, 0 - общий вид
        /// <summary>
        /// Pointer position at the last left-button press in the tree, used to measure how far the
        /// pointer has moved before a drag starts.
        /// </summary>
        Point _startPoint;
        /// <summary>
        /// Id of the plan the tree treats as current; new plans are attached under it, and deletion
        /// removes it.
        /// </summary>
        Guid _curPlanIdInTreeNew; //id текущего плана в дереве
        ConfiguratorServerInfo _connectedServerInfo;
        /// <summary>
        /// Passed by reference into PlansImageEditor.LoadPlan, so the editor can read and change
        /// it; AddPlan and the hierarchy generation set it to true before loading.
        /// </summary>
        private bool _isNewPlan;
        private readonly PlansTreeBuilder _plansTreeBuilder;
        private Gardalor.GUI.DecodedVideo.IDecodedVideoProviderCreator _decodedVideoProviderCreator;

        public PlansEditor()
        {
            InitializeComponent();

            _plansTreeBuilder = new PlansTreeBuilder(Tree);
            // The tree builder owns the TreeView contents; the three handlers below are how tree
            // edits reach the configuration.
            _plansTreeBuilder.NameChanged += OnNameChanged;
            _plansTreeBuilder.PlanInTreeSelected += PlansTreeSelectedItemChanged;
            _plansTreeBuilder.ContextMenuActionExecuted += OnContextMenuActionExecuted;

            _loading = false;

            // Ctrl+N runs the same AddPlan path as the tree's add context-menu action.
            AddNewPlanCommand = new RelayCommand(AddPlan);
            var kb = new KeyBinding(AddNewPlanCommand, Key.N, ModifierKeys.Control);
            
            InputBindings.Add(kb);
        }

        public RelayCommand AddNewPlanCommand { get; }
        
        private void chGrid_DragEnter(object sender, DragEventArgs e)
        {
            // Only drags that carry the "chDef" format are treated as channel drags; others pass
            // through unhandled.
            if (e.Data.GetDataPresent("chDef"))
            {
                // The event source can be any element inside a grid panel, so the panel is found
                // by walking up its ancestors.
                var grid = AncestorHelper.FindAncestor<ChannelGridPanel>((DependencyObject) e.OriginalSource);
                if (grid == null)
                    return;

                grid.IsSelected = true;
                e.Handled = true;
            }
        }

        private void chGrid_PreviewMouseMove(object sender, MouseEventArgs e)
        {
            Point mousePos = e.GetPosition(null);        
            if (e.LeftButton == MouseButtonState.Pressed)
            {
                // The pointer position here is measured against the window, not against a press
                // point, and is compared with the system drag thresholds.
                if (Math.Abs(mousePos.X) > SystemParameters.MinimumHorizontalDragDistance || Math.Abs(mousePos.Y) > SystemParameters.MinimumVerticalDragDistance)
                {
                    var panel = AncestorHelper.FindAncestor<ChannelGridPanel>((DependencyObject) e.OriginalSource);
                    if (panel == null || panel.Channel == null)
                        return;


                    // Flags the image editor before the drag starts, because DoDragDrop does not
                    // return until the drop finishes.
                    PlansImageEditor.CameraDrag = true;
                    var dragData = new DataObject("chDef", panel);
                    DragDrop.DoDragDrop(panel, dragData, DragDropEffects.Move);
                }
            }
        }

        private void chGrid_Drop(object sender, DragEventArgs e)
        {
            if (!e.Data.GetDataPresent("chDef"))
                return;

            // The payload is read as a ChannelTreeViewModel, and the drop is ignored unless its
            // Description is a SecChannel.
            var treeViewModel = e.Data.GetData("chDef") as ChannelTreeViewModel;
            var channel = treeViewModel?.Description as SecChannel;
            if (channel == null)
                return;

            Guid id = channel.Id;
            // Drop coordinates are taken relative to the drawing canvas so the camera is placed
            // where the pointer was released.
            var coordX = e.GetPosition(PlansImageEditor.DrawingCanvas).X;
            var coordY = e.GetPosition(PlansImageEditor.DrawingCanvas).Y;
            int curPlan = PlansImageEditor.CurrentPlanNum;
            // A plan may hold only one camera per channel, so an existing camera for this channel
            // id is looked up first.
            var existingCamera = _commonConfig.Plans[curPlan].GetCameraById(id);
            if (existingCamera == null)
            {
                // No camera for this channel yet, so it is drawn directly at the drop point.
                PlansImageEditor.DrawCamera(coordX, coordY, id, 0, false, false);
                e.Handled = true;
                return;
            }

            var messageBoxResult = McMessageBox.Show(this
                , Strings.Configurator.PlansEditor.CameraAlreadyOnThePlan
                , Strings.Common.DialogTitle
                , McMessageBoxButton.YesNo
                , MessageBoxType.Question);

            // Declining the prompt leaves the existing camera where it is and drops nothing.
            if (messageBoxResult != MessageBoxResult.Yes)
            {
                e.Handled = true;
                return;
            }

            // Matching controls are gathered into a separate list first, because removing them
            // from Children while enumerating it would throw.
            var cameraControls = new List<UIElement>();
            foreach (var ucChild in PlansImageEditor.DrawingCanvas.Children.OfType<CameraContentControl>())
            {
                if (ucChild.PlanElementId == existingCamera.id)
                    cameraControls.Add(ucChild);
            }
            foreach (var cameraControl in cameraControls)
                PlansImageEditor.DrawingCanvas.Children.Remove(cameraControl);

            // After its visuals are gone, the old camera is removed by channel id, then redrawn at
            // the new point; this call passes true as the fifth argument, unlike a first
            // placement.
            PlansImageEditor.RemoveCamera(existingCamera.channel_id);
            PlansImageEditor.DrawCamera(coordX, coordY, id, 0, true, false);
            e.Handled = true;
        }

        public void Initialize(ConfiguratorServerInfo connectedServerInfo, CommonConfig config, User authorizedUser,
            Gardalor.GUI.DecodedVideo.IDecodedVideoProviderCreator decodedVideoProviderCreator, IChannelsConfigReader channelsConfigReader,
            IRtChannelsProvider rtChannelsProvider, IPluginClientToolSet pluginClientTool)
        {
            _decodedVideoProviderCreator = decodedVideoProviderCreator;
            _commonConfig = config;
            _chConf = _commonConfig.ChannelsConfig;
            _connectedServerInfo = connectedServerInfo;

            // Without a channel configuration there is nothing to place on plans, so the editor is
            // left uninitialised.
            if (_commonConfig == null || _commonConfig.ChannelsConfig == null
                || _commonConfig.ChannelsConfig.RootSecObject == null)
            {
                return;
            }

            // With no plans, or a root that has no children, the list is replaced by a single root
            // plan, and any previous entries are dropped.
            if (_commonConfig.Plans == null || _commonConfig.Plans.Count == 0 || _commonConfig.Plans[0].ChildrenCount == 0)
            {
                _commonConfig.Plans = new List<Plan>();
                PlansConfigProcessor.AddPlan(Strings.Configurator.PlansEditor.RootPlan, _commonConfig);
                // The root gets the empty Guid, which is how the rest of this class recognises it
                // (DeleteElement, the context menu and SavePlan_New all skip it).
                _commonConfig.Plans[0].Id = Guid.Empty;

            }

            _plansTreeBuilder.CurrentConfig = _commonConfig;

            PlansImageEditor.Initialize(authorizedUser, _commonConfig, this, _decodedVideoProviderCreator, channelsConfigReader, rtChannelsProvider, pluginClientTool);

            PlansTree_Build_New();
            // When real plans exist, the first one (index 1) is opened. Linking coordinates
            // between plans needs at least two real plans, hence Count > 2.
            if (_commonConfig.Plans.Count > 1)
            {
                _currentPlanNumber = 1;
                PlansImageEditor.CurrentPlanNum = _currentPlanNumber;

                LoadPlan(PlansImageEditor.CurrentPlanNum, false);
                PlansImageEditor.AddCoordLinkButton.IsEnabled = _commonConfig.Plans.Count > 2;
            }
            else
                _currentPlanNumber = 0;
            // Runs on both branches, so the tree selection and the visible tab always match
            // _currentPlanNumber after initialisation.
            SetCurrentPlanIdInTree();
        }

        /// <summary>
        /// Denies a channel if its binding forbids either real-time or archive viewing for the
        /// user's group; both must be allowed. The binding is looked up by channel id with the
        /// indexer.
        /// </summary>
        public bool IsAllowedThisChannel(SecChannel secChannel, User curUser)
        {
            var channelsBindings = _commonConfig.ChannelsBindings;
            UserGroup userGroup = curUser.Group;
            if (channelsBindings[secChannel.Id].IsRealTimeForbidden(userGroup) ||
                channelsBindings[secChannel.Id].IsArchiveForbidden(userGroup))
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// Добавление нового плана в конфиг. По умолчанию - вложенным в тот, который выделен в дереве.
        /// </summary>
        private void AddPlan(object o)
        {
            // Marks the plan that LoadPlan is about to open as new.
            _isNewPlan = true;
            int plCount = _commonConfig.Plans.Count;
            // Saves the plan being left before the list grows; with only the root present there is
            // nothing worth saving.
            if (plCount > 1) // т.к. нулевой - корневой                        =-= при добавлении первого плана не нужно сохранять корневой. Он пустой и не рисуется
            {
                SavePlan_New(); // save prev                           
            }

            string planName = Strings.Configurator.PlansEditor.NewPlan;
            // The suffix is the plan count before adding. For example, with the root and two plans
            // (count 3) the new plan is named "<NewPlan> 3".
            if (plCount > 0)
                planName = string.Format("{0} {1}", planName, plCount);
            PlansConfigProcessor.AddPlan(planName, _commonConfig);
            PlansImageEditor.AddCoordLinkButton.IsEnabled = _commonConfig.Plans.Count > 2;

            // The code takes the last list entry to be the plan that PlansConfigProcessor.AddPlan
            // just added.
            var newPlan = _commonConfig.Plans.Last();
            newPlan.Parent = _curPlanIdInTreeNew;

            // When the root is selected, _curPlanIdInTreeNew is Guid.Empty, which matches the
            // root's id, so the plan becomes a top-level child.
            var parentPlan = PlansCommonProcessor.GetPlanById(_curPlanIdInTreeNew, _commonConfig.Plans);
            parentPlan.Children.Add(newPlan.Id);

            _plansTreeBuilder.AddPlanToTree(newPlan);
            // The new plan becomes current before loading, so LoadPlan's tree selection and later
            // saves refer to it.
            _curPlanIdInTreeNew = newPlan.Id;
            LoadPlan(_commonConfig.Plans.Count - 1, false);
        }

        /// <summary>
        /// Удаление текущего плана (текущий план, конечно же, определяется по _curPlanInTreeNew)
        /// </summary>
        private void DeleteElement()
        {
            // LoadMode blocks the tree selection handler while the tree is being changed; each
            // early return below resets it.
            PlansImageEditor.LoadMode = true;

            var result = MessageBoxResult.Yes;
            var planId = _curPlanIdInTreeNew;
            bool confirmation = true;
            // The root (index 0 or empty id) can never be deleted.
            if (_currentPlanNumber == 0 || planId == Guid.Empty)
            {
                PlansImageEditor.LoadMode = false;
                return;
            }

            // A plan with child plans gets a prompt about deleting nested plans; a leaf gets the
            // generic element-deletion prompt. Only one of the two prompts is shown.
            if (_commonConfig.Plans[_currentPlanNumber].Children.Count > 0)
                result = McMessageBox.Show(this, Strings.Configurator.PlansEditor.QuestDeletePlans,
                    Strings.Configurator.PlansEditor.DeletingPlans, McMessageBoxButton.YesNo, MessageBoxType.Question);
            else
            {
                string message = Strings.Configurator.ChannelsConfigEditor.ElementDeleteConfirmDialog;
                string caption = Strings.Configurator.ChannelsConfigEditor.ElementDeleteConfirmDialogTitle;
                confirmation = McMessageBox.Show(this, message, caption, McMessageBoxButton.YesNo, MessageBoxType.Question) == MessageBoxResult.Yes;
            }
            if (result == MessageBoxResult.No || !confirmation)
            {
                PlansImageEditor.LoadMode = false;
                return;
            }

            var target = PlansCommonProcessor.GetPlanById(planId, _commonConfig.Plans);
            // Despite its name, selfIndex is the parent's index, and the plan's id is removed from
            // that parent's Children.
            int selfIndex = PlansCommonProcessor.GetPlansIndexById(target.Parent, _commonConfig.Plans);
            _commonConfig.Plans[selfIndex].Children.Remove(planId);         // удаление из Плана-Родителя
            _loading = true;                                                // чтобы при удалении Даш... не подгружались 
            // Clears and removes the whole subtree from the plan list while _loading suppresses
            // tree-driven loads.
            ClearBranch_New(_curPlanIdInTreeNew);
            _loading = false;

            _plansTreeBuilder.DeletePlanFromTree(target);

            // If only the root is left, the canvas is emptied and the root view is shown.
            if (_commonConfig.Plans.Count < 2)
            {
                PlansImageEditor.ResetCanvas();
                _currentPlanNumber = 0;
                SetCurrentPlanIdInTree();
            }
            else
            {
                // Otherwise the editor falls back to the first real plan. The link button is
                // turned off when fewer than two real plans remain.
                _currentPlanNumber = 1;
                SetCurrentPlanIdInTree();
                PlansImageEditor.CurrentPlanNum = _currentPlanNumber;
                LoadPlan(_currentPlanNumber);
                if (_commonConfig.Plans.Count < 3)
                    PlansImageEditor.AddCoordLinkButton.IsEnabled = false;
            }

            PlansImageEditor.LoadMode = false;
        }

        /// <summary>
        /// запись плана на диск и в текущий конфиг, основываясь на текущий номер плана
        /// если требуется - переименовать план
        /// </summary>
        public void SavePlan_New()
        {
            // Nothing is saved for the root or when no real plan exists.
            if (_commonConfig.Plans.Count > 1 && _currentPlanNumber != 0)
            {
                PlansImageEditor.Close();
                // Closes the editor and cancels an unfinished coordinate link before the plan is
                // read for saving.
                PlansImageEditor.CancelSecondCoordLink();

                // The tree node's text is the name that gets saved, so a rename made in the tree
                // is applied here.
                var planNameFromTree = _plansTreeBuilder.FindNodeNameByPlanId(_curPlanIdInTreeNew);

                Plan plan = _commonConfig.Plans[_currentPlanNumber];
                // If the index and the tree's current id have drifted apart, saving is skipped
                // instead of writing one plan's canvas into another.
                if (plan.Id != _curPlanIdInTreeNew)
                    return;

                if (_currentPlanNumber != 0 && planNameFromTree != null)
                {
                    // Note the argument order: height comes before width.
                    PlansConfigProcessor.SavePlan(plan, PlansImageEditor.CurrentPlanImage,
                        Convert.ToDouble(PlansImageEditor.PlanHeight), Convert.ToDouble(PlansImageEditor.PlanWidth),
                        planNameFromTree);
                }
            }
        }

        /// <summary>
        /// загрузка плана в CW на основе номера плана ИЗ КОНФИГА
        /// </summary>
        public void LoadPlan(int num, bool reloadingSamePlan = false, bool undoOrRedo = false)
        {
            // Sets the current index first, so handlers triggered during loading see the new plan.
            _currentPlanNumber = num;
            Plan plan = _commonConfig.Plans[num];

            PlansImageEditor.LoadPlan(plan, _connectedServerInfo.Credentials, ref _isNewPlan, reloadingSamePlan, undoOrRedo);
            PlanNameTb.Text = plan.Name;

            // если присутствуют каналы, которые в конфиге отсутствуют, то удаляем их элементы из плана
            var sensorsToRemove = new List<PlansCameraSensor>();
            foreach (var sensor in plan.Sensors)
            {
                SecChannel chan = _commonConfig.ChannelsConfig.GetChannel(sensor.ChannelId);
                if (chan == null) 
                {
                    sensorsToRemove.Add(sensor);
                    continue;
                } 
                PlansImageEditor.DrawSensor(sensor);
            }
            foreach (var sensor in sensorsToRemove)
            {
                plan.Sensors.Remove(sensor);
            }

            var relaysToRemove = new List<PlansCameraRelay>();
            foreach (var relay in plan.Relays)
            {
                SecChannel chan = _commonConfig.ChannelsConfig.GetChannel(relay.ChannelId);
                if (chan == null)
                {
                    relaysToRemove.Add(relay);
                    continue;
                }
                PlansImageEditor.DrawRelay(relay);
            }
            foreach (var relay in relaysToRemove)
            {
                plan.Relays.Remove(relay);
            }


            // Loading ends here, which unblocks the tree selection handler.
            PlansImageEditor.LoadMode = false;

            // When reloading the same plan, the tree selection is already correct, so it is not
            // changed again (which would raise selection events).
            if (!reloadingSamePlan)
                SelectTreeItemByPlansId_New(plan.Id);
        }

        private void SelectTreeItemByPlansId_New(Guid planId)
        {
            _plansTreeBuilder.SelectPlanInTree(planId);
        }

        /// <summary>
        /// Empties a plan but leaves it in the list. Each coordinate link is also removed from its
        /// target plan through the link's id2, and targets no longer in the list are skipped.
        /// </summary>
        public void ClearPlan_New(Guid id)
        {
            int i = PlansCommonProcessor.GetPlansIndexById(id, _commonConfig.Plans);
            Plan curPlan = _commonConfig.Plans[i];
            curPlan.cameras.Clear();
            curPlan.Relays.Clear();
            curPlan.Sensors.Clear();
            for (int k = 0; k < curPlan.CoordLinksCount; k++)
            {
                int j = PlansCommonProcessor.GetPlansIndexById(curPlan.coord_links[k].target_plan, _commonConfig.Plans);
                if (j != -1)
                    _commonConfig.Plans[j].DeleteCoordLink(curPlan.coord_links[k].id2);
            }
            curPlan.coord_links.Clear();

            // The plan's image bytes are replaced with an empty array in the processor's
            // ImageArrays, keyed by the plan's ImageId.
            PlansConfigProcessor.ImageArrays[curPlan.ImageId] = new byte[0];
        }

        /// <summary>
        /// Depth first: every descendant is cleared and removed before the plan itself.
        /// </summary>
        private void ClearBranch_New(Guid id)
        {
            int i = PlansCommonProcessor.GetPlansIndexById(id, _commonConfig.Plans);
            Plan branchPlan = _commonConfig.Plans[i];
            for (int j = 0; j < branchPlan.Children.Count; j++)
                ClearBranch_New(branchPlan.Children[j]);
            ClearPlan_New(id);
            // The index is looked up again instead of reusing i, because removing descendants can
            // shift this plan's position in the list.
            _commonConfig.Plans.RemoveAt(PlansCommonProcessor.GetPlansIndexById(id, _commonConfig.Plans));
        }

        public void PlansTree_Build_New()
        {
            // A rebuild raises selection events; _loading makes the selection handler ignore them.
            _loading = true;

            _plansTreeBuilder.RebuildPlansTree(_commonConfig.Plans);

            _loading = false;
        }

        private void OnNameChanged(TreeViewModel treeViewModel)
        {
            PlanNameTb.Text = treeViewModel.Name;
            // The rename is applied to the plan at the current index, not looked up from the
            // edited node.
            _commonConfig.Plans[_currentPlanNumber].Name = treeViewModel.Name;
        }

        private void PlansTreeSelectedItemChanged(Guid selectedPlanId)
        {
            // Selection changes caused by code (loading, rebuilding, deleting) are ignored.
            if (_loading || PlansImageEditor.LoadMode) return;
            // The plan being left is saved only once the canvas has a laid-out size.
            if (PlansImageEditor.DrawingCanvas.ActualHeight > 0 && PlansImageEditor.DrawingCanvas.ActualWidth > 0 && _currentPlanNumber != -1 && _commonConfig.Plans.Count > 0)
                SavePlan_New();
            if (selectedPlanId != Guid.Empty)
            {
                _currentPlanNumber = PlansCommonProcessor.GetPlansIndexById(selectedPlanId, _commonConfig.Plans);
                PlansImageEditor.CurrentPlanNum = _currentPlanNumber;
                LoadPlan(_currentPlanNumber);
            }
            else
            {
                // For the root, the index lookup of Guid.Empty gives 0 and no plan is loaded;
                // SetCurrentPlanIdInTree then shows the all-plans tab.
                _currentPlanNumber = PlansCommonProcessor.GetPlansIndexById(selectedPlanId, _commonConfig.Plans);
                PlansImageEditor.CurrentPlanNum = _currentPlanNumber;
            }
            SetCurrentPlanIdInTree();
        }

        private void SetCurrentPlanIdInTree()
        {
            // Derives the tree id from the current index; callers set _currentPlanNumber first.
            _curPlanIdInTreeNew = _commonConfig.Plans[_currentPlanNumber].Id;
            if (_currentPlanNumber == 0)
            {
                AllPlansTabItem.Visibility = Visibility.Visible;
                PlanTabItem.Visibility = Visibility.Collapsed;
                // Tab index 0 is the all-plans view for the root, and index 1 is the single-plan
                // editor.
                TabControlEx.SelectedIndex = 0;

                PlanNameTb.Text = Strings.Configurator.PlansEditor.RootPlan;
            }
            else
                {
                AllPlansTabItem.Visibility = Visibility.Collapsed;
                PlanTabItem.Visibility = Visibility.Visible;
                TabControlEx.SelectedIndex = 1;
            }

            _plansTreeBuilder.SelectPlanInTree(_curPlanIdInTreeNew);

            // The placeholder is shown only while the root is the only plan.
            PlaceHolder.Visibility = _commonConfig.Plans.Count > 1 ? Visibility.Collapsed : Visibility.Visible;
        }

        private void plansTree2_PreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // Every new press allows one new tree drag.
            _dragPlan = false;
            _startPoint = e.GetPosition(null);
        }

        private void plansTree2_MouseMove(object sender, MouseEventArgs e)
        {
            Point currentPosition = e.GetPosition(null);

            Vector diff = _startPoint - currentPosition;

            // True once the pointer has moved beyond the system drag threshold on either axis
            // since the press.
            bool isMouseCloseToCursor = Math.Abs(diff.X) > SystemParameters.MinimumHorizontalDragDistance ||
                                        Math.Abs(diff.Y) > SystemParameters.MinimumVerticalDragDistance;

            if (e.LeftButton == MouseButtonState.Pressed & isMouseCloseToCursor)
            {
                TreeListViewItem sourceItem = FindAnchestor<TreeListViewItem>((DependencyObject)e.OriginalSource);

                if (sourceItem != null)
                {
                    // Starts at most one drag per press; DoDragDrop blocks until the drop, so
                    // _dragPlan stays set for DropList_Drop.
                    if (!_dragPlan)
                    {
                        var sourceModel = sourceItem.DataContext as ItemWithEditableNameTreeViewModel;
                        var sourceContent = sourceModel?.ModelContent as PlansTreeViewModelContent;

                        _dragPlan = true;
                        try
                        {
                            // A node whose name is being edited is not dragged. The payload is
                            // only the plan id as a string.
                            if (sourceContent != null && !sourceModel.IsInEditMode)
                            {
                                var idString = sourceContent.PlanId.ToString();
                                DragDrop.DoDragDrop(sourceItem, idString, DragDropEffects.Move);
                            }
                        }
                        catch (System.Runtime.InteropServices.COMException ex)
                        {
                            Logger.Log(ex, "Ошибка во время перетаскивания планов в дереве");
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Returns the nearest element of type T, starting with the given element itself and then
        /// moving up visual parents; returns null if none is found.
        /// </summary>
        private T FindAnchestor<T>(DependencyObject current) where T : DependencyObject
        {
            do
            {
                if (current is T)
                {
                    return (T) current;
                }
                current = VisualTreeHelper.GetParent(current);
            } while (current != null);
            return null;
        }

        void DropList_Drop(object sender, DragEventArgs e)
        {
            // Ignores drops that did not start as a tree drag in this control.
            if (!_dragPlan)
                return;

            _dragPlan = false;
            // The drop target is the tree item under the pointer, not the dragged one.
            TreeListViewItem sourceTreeListItem = FindAnchestor<TreeListViewItem>((DependencyObject)e.OriginalSource);

            if (sourceTreeListItem == null)
                return;

            var sourceModel = sourceTreeListItem.DataContext as ItemWithEditableNameTreeViewModel;
            var sourceContent = sourceModel?.ModelContent as PlansTreeViewModelContent;
            if (sourceContent == null)
                return;

            if (e.Data.GetDataPresent(DataFormats.StringFormat) && e.Effects == DragDropEffects.Move)
            {
                string planIdStr = (string)e.Data.GetData(DataFormats.StringFormat);
                if (planIdStr == null)
                    return;
                var planId = Guid.Parse(planIdStr);

                var draggingPlanIndex = PlansCommonProcessor.GetPlansIndexById(planId, _commonConfig.Plans);
                var dropTargetPlanIndex = PlansCommonProcessor.GetPlansIndexById(sourceContent.PlanId, _commonConfig.Plans);
                // Each plan is looked up by index; the dragged plan's current parent is found
                // through its Parent id.
                var oldParentPlanIndex = PlansCommonProcessor.GetPlansIndexById(_commonConfig.Plans[draggingPlanIndex].Parent, _commonConfig.Plans);
                var oldParentPlan = _commonConfig.Plans[oldParentPlanIndex];

                Plan dropTargetPlan = _commonConfig.Plans[dropTargetPlanIndex];
                Plan draggingPlan = _commonConfig.Plans[draggingPlanIndex];

                // Moves only when the dragged plan really is under its recorded parent, is not
                // already a child of the target, and is not dropped onto itself.
                if (oldParentPlan.Children.Contains(planId) && !dropTargetPlan.Children.Contains(planId) && dropTargetPlan.Id != planId)
                {
                    _plansTreeBuilder.DeletePlanFromTree(draggingPlan);

                    oldParentPlan.Children.Remove(planId);
                    dropTargetPlan.Children.Add(planId);
                    draggingPlan.Parent = dropTargetPlan.Id;



                    // If the target is a descendant of the dragged plan, the move would create a
                    // loop, so the target is lifted up to the dragged plan's old parent. For
                    // example, root > A > B with A dropped on B becomes root > B > A.
                    if (ContainsPlan(draggingPlan, dropTargetPlan))
                    {

                        _plansTreeBuilder.DeletePlanFromTree(dropTargetPlan);


                        // The target's current parent is somewhere inside the dragged subtree (A
                        // in the example), and the target is removed from that parent's children.
                        var upperPlanIndex= PlansCommonProcessor.GetPlansIndexById(dropTargetPlan.Parent,_commonConfig.Plans);

                        _commonConfig.Plans[upperPlanIndex].Children.Remove(dropTargetPlan.Id);

                        oldParentPlan.Children.Add(dropTargetPlan.Id);
                        dropTargetPlan.Parent = oldParentPlan.Id;

                        _plansTreeBuilder.AddPlanToTree(dropTargetPlan);

                    }
                    else
                    {
                        _plansTreeBuilder.AddPlanToTree(draggingPlan);
                    }

                    
                }
            }
        }

        /// <summary>
        /// Checks recursively whether childPlan is anywhere below parentPlan: first among its
        /// direct children, then inside each child's subtree.
        /// </summary>
        private bool ContainsPlan(Plan parentPlan, Plan childPlan)
        {
            if (parentPlan.Children.Contains(childPlan.Id))
            {
                return true;
            }

            foreach (var containedPlanId in parentPlan.Children)
            {
                var containedPlanIndex = PlansCommonProcessor.GetPlansIndexById(containedPlanId, _commonConfig.Plans);
                var containedPlan = _commonConfig.Plans[containedPlanIndex];


                if (ContainsPlan(containedPlan, childPlan))
                {
                    return true;
                }
            }

            return false;
        }

        private void SecObjHierarchy_Click(object sender, RoutedEventArgs e)
        {
            // Without security objects there is no hierarchy to turn into plans.
            if (_commonConfig.ChannelsConfig.SecObjectsCount == 0)
                return;
            if (_commonConfig.Plans.Count > 0)
            {
                SavePlan_New(); // save prev                           
            }

            // Adds plans that mirror the security object hierarchy, starting from the root object.
            BuildHierarchyOnSecObj(_chConf.RootSecObject);
            PlansImageEditor.AddCoordLinkButton.IsEnabled = _commonConfig.Plans.Count > 2;

            // Every plan, root included, is loaded and saved once so each has a generated image.
            // For index 0, SavePlan_New does nothing.
            for (int i = 0; i < _commonConfig.Plans.Count; i++)
            {
                
                _isNewPlan = true;
                PlansImageEditor.CurrentPlanNum = i;
                LoadPlan(i);
                SavePlan_New();
            }
        }

        private void BuildHierarchyOnSecObj(SecObject secObject)
        {
            IList<Plan> plans;
            // The converter adds the new plans to the configuration and returns them.
            SecObjToPlanHierarchyConverter.AddSecObjHierarchyToConfig(_commonConfig, secObject, out plans);

            foreach(var plan in plans)
            {
                // Only plans whose Parent is Guid.Empty (children of the root) are added to the
                // tree directly.
                if (plan.Parent == Guid.Empty)
                    _plansTreeBuilder.AddPlanToTree(plan);

                _isNewPlan = true;

                // A failure on one plan is logged, and the loop continues with the next.
                try
                {
                    var index = PlansCommonProcessor.GetPlansIndexById(plan.Id, _commonConfig.Plans);
                    LoadPlan(index);
                    SavePlan_New();
                }
                catch (Exception ex)
                {
                    Logger.Log(ex, "Error while generating plan images for secObject's plans.");
                }
            }
        }

        private void SavePlanToDisk()
        {
            if (_currentPlanNumber == 0)
                return; //не сохранять корневой план

            var canvas = PlansImageEditor.DrawingCanvas;

            // Convert.ToInt32 rounds the canvas size to whole pixels for the 96 DPI bitmap.
            var iWidth = Convert.ToInt32(canvas.ActualWidth);
            var iHeight = Convert.ToInt32(canvas.ActualHeight);
            var rtb = new RenderTargetBitmap(iWidth, iHeight, 96, 96, PixelFormats.Pbgra32);
            // Measure and Arrange lay out the canvas at exactly the bitmap size before it is
            // rendered.
            canvas.Measure(new Size(iWidth, iHeight));
            canvas.Arrange(new Rect(new Size(iWidth, iHeight)));
            rtb.Render(canvas);

            var saveDialog = new SaveFileDialog
            {
                FileName = "plan",
                DefaultExt = ".jpg",
                Filter = "jpg|*.jpg|bmp|*.bmp|png|*.png"
            };

            var result = saveDialog.ShowDialog();
            if (result != true)
                return;

            var fileName = saveDialog.FileName;


            // The encoder is chosen by an exact, case-sensitive extension match; any other
            // extension writes no file. FileMode.Create overwrites an existing file.
            if (Path.GetExtension(fileName) == ".jpg")
            {
                var encoder = new JpegBitmapEncoder();
                // JPEG is saved at maximum quality.
                encoder.QualityLevel = 100;
                encoder.Frames.Add(BitmapFrame.Create(rtb));
                var stream = new FileStream(fileName, FileMode.Create, FileAccess.ReadWrite, FileShare.ReadWrite);
                encoder.Save(stream);
                stream.Close();
            }
            else if (Path.GetExtension(fileName) == ".bmp")
            {
                var encoder = new BmpBitmapEncoder();
                encoder.Frames.Add(BitmapFrame.Create(rtb));
                var stream = new FileStream(fileName, FileMode.Create, FileAccess.ReadWrite, FileShare.ReadWrite);
                encoder.Save(stream);
                stream.Close();
            }
            else if (Path.GetExtension(fileName) == ".png")
            {
                var encoder = new PngBitmapEncoder();
                encoder.Frames.Add(BitmapFrame.Create(rtb));
                var stream = new FileStream(fileName, FileMode.Create, FileAccess.ReadWrite, FileShare.ReadWrite);
                encoder.Save(stream);
                stream.Close();
            }
        }

        private void OnContextMenuActionExecuted(ContextMenuActionWithInitiator contextMenuActionWithInitiator)
        {
            var planTreeContent = contextMenuActionWithInitiator.TreeViewModel.ModelContent as PlansTreeViewModelContent;
            // Context-menu actions on nodes that are not plans are ignored.
            if (planTreeContent == null)
            {
                return;
            }

            switch (contextMenuActionWithInitiator.ContextMenuAction)
            {
                case ContextMenuAction.Delete:
                    // Delete and Save are ignored on the root. DeleteElement acts on the plan
                    // tracked as current, not on the clicked node's id.
                    if (planTreeContent.PlanId != Guid.Empty)
                    {
                        DeleteElement();
                    }

                    break;
                case ContextMenuAction.Save:
                    if (planTreeContent.PlanId != Guid.Empty)
                    {
                        SavePlanToDisk();
                    }

                    break;
                case ContextMenuAction.AddDefaultPlan:
                    // The new plan is nested under the plan currently tracked in
                    // _curPlanIdInTreeNew.
                    AddPlan(null);
                    break;
                default:
                    break;
            }
        }
    }
}
