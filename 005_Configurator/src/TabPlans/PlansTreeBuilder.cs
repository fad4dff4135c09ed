using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using Gardalor.Config;
using GUISDK;
using Strings = Localization.Strings;

namespace Configurator.TabPlans
{
    /// <summary>What a node of the plans editor's tree stands for: a plan (the root plan's id is Guid.Empty).</summary>
    internal class PlansTreeViewModelContent
    {
        public PlansTreeViewModelContent(Guid planId)
        {
            PlanId = planId;
        }

        public Guid PlanId { get; }
    }

    /// <summary>A node of a tree whose name the user may type (while IsInEditMode).</summary>
    internal class ItemWithEditableNameTreeViewModel : TreeViewModel
    {
        public ItemWithEditableNameTreeViewModel(string name, object modelContent)
            : base(TreeItemType.Item)
        {
            Name = name;
            ModelContent = modelContent;
        }

        public bool IsInEditMode
        {
            get { return NotifyPropertyGet(() => IsInEditMode); }
            set { NotifyPropertySet(() => IsInEditMode, value); }
        }
    }

    /// <summary>
    /// Builds the plans editor's tree: the root plan (the configuration's first plan) on top, each plan under its
    /// parent. A node's context menu adds a plan under it, renames, saves the plan's image or deletes the plan
    /// (the root plan is only added to); chosen actions but renaming go to ContextMenuActionExecuted. Selecting a
    /// node raises PlanInTreeSelected with its plan, a typed name NameChanged with the node.
    /// </summary>
    internal class PlansTreeBuilder
    {
        private readonly ExtendedTree _tree;
        private readonly Dictionary<Guid, ItemWithEditableNameTreeViewModel> _nodes = new Dictionary<Guid, ItemWithEditableNameTreeViewModel>();

        public PlansTreeBuilder(ExtendedTree tree)
        {
            _tree = tree;
        }

        public event Action<TreeViewModel> NameChanged;

        public event Action<Guid> PlanInTreeSelected;

        public event Action<ContextMenuActionWithInitiator> ContextMenuActionExecuted;

        /// <summary>The configuration whose plans the tree shows.</summary>
        public CommonConfig CurrentConfig { get; set; }

        public void RebuildPlansTree(IList<Plan> plans)
        {
            _nodes.Clear();
            _tree.ReCreateRootCollection();
            if (plans == null || plans.Count == 0)
                return;
            var rootPlan = plans[0];
            var rootNode = CreateNode(rootPlan, true);
            _tree.GetRoot().Children.Add(rootNode);
            AddChildren(rootPlan, rootNode, plans);
            _tree.AfterInitializeTree();
        }

        /// <summary>Adds the plan (and the plans under it) under its parent's node.</summary>
        public void AddPlanToTree(Plan plan)
        {
            ItemWithEditableNameTreeViewModel parentNode;
            if (!_nodes.TryGetValue(plan.Parent, out parentNode))
                return;
            var node = CreateNode(plan, false);
            parentNode.Children.Add(node);
            parentNode.IsExpanded = true;
            if (CurrentConfig != null && CurrentConfig.Plans != null)
                AddChildren(plan, node, CurrentConfig.Plans);
        }

        /// <summary>Takes the plan's node (with the nodes under it) out of the tree.</summary>
        public void DeletePlanFromTree(Plan plan)
        {
            ItemWithEditableNameTreeViewModel node;
            if (!_nodes.TryGetValue(plan.Id, out node))
                return;
            foreach (var below in node.GetAllNodes().OfType<ItemWithEditableNameTreeViewModel>().ToList())
                _nodes.Remove(((PlansTreeViewModelContent)below.ModelContent).PlanId);
            _nodes.Remove(plan.Id);
            node.Parent?.Children.Remove(node);
        }

        /// <summary>The name of the plan's node, or null when the tree has no node of it.</summary>
        public string FindNodeNameByPlanId(Guid planId)
        {
            ItemWithEditableNameTreeViewModel node;
            return _nodes.TryGetValue(planId, out node) ? node.Name : null;
        }

        public void SelectPlanInTree(Guid planId)
        {
            ItemWithEditableNameTreeViewModel node;
            if (_nodes.TryGetValue(planId, out node))
                _tree.SetSelectedNode(node, false);
        }

        private void AddChildren(Plan plan, TreeViewModel node, IList<Plan> plans)
        {
            foreach (var childId in plan.Children)
            {
                var child = plans.FirstOrDefault(p => p.Id == childId);
                if (child == null || _nodes.ContainsKey(child.Id))
                    continue;
                var childNode = CreateNode(child, false);
                node.Children.Add(childNode);
                AddChildren(child, childNode, plans);
            }
        }

        private ItemWithEditableNameTreeViewModel CreateNode(Plan plan, bool isRoot)
        {
            var node = new ItemWithEditableNameTreeViewModel(isRoot ? Strings.Configurator.PlansEditor.RootPlan : plan.Name,
                new PlansTreeViewModelContent(plan.Id));
            node.ContextMenuItems.Add(Item(Strings.Configurator.PlansEditor.AddPLan, ContextMenuAction.AddDefaultPlan, node));
            if (!isRoot)
            {
                node.ContextMenuItems.Add(Item(Strings.Configurator.PlansEditor.RenamePlan, ContextMenuAction.Rename, node));
                node.ContextMenuItems.Add(Item(Strings.Configurator.PlansEditor.SavePlansImage, ContextMenuAction.Save, node));
                node.ContextMenuItems.Add(Item(Strings.Configurator.PlansEditor.DeletePlan, ContextMenuAction.Delete, node));
            }
            node.SelectionChanged += (n, selected) =>
            {
                if (selected)
                    PlanInTreeSelected?.Invoke(plan.Id);
            };
            ((INotifyPropertyChanged)node).PropertyChanged += (s, e) =>
            {
                if (e.PropertyName == "Name" && node.IsInEditMode)
                    NameChanged?.Invoke(node);
            };
            _nodes[plan.Id] = node;
            return node;
        }

        private ContextMenuItem Item(string header, ContextMenuAction action, ItemWithEditableNameTreeViewModel node)
        {
            var item = ContextMenuItem.CreateContextMenuItem(header, action);
            item.ActionExecuted += a =>
            {
                if (a == ContextMenuAction.Rename)
                    node.IsInEditMode = true;
                else
                    ContextMenuActionExecuted?.Invoke(new ContextMenuActionWithInitiator(a, node));
            };
            return item;
        }
    }
}
