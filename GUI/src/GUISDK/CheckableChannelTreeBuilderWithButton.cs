using System;
using System.Linq;
using System.Windows.Input;
using Gardalor;

namespace GUISDK
{
    /// <summary>A checkable node of a channel tree that carries a button of its own (AdditionalContent, the command's action).</summary>
    public class CheckableWithButtonTreeViewModel : CheckableChannelTreeViewModel
    {
        private Action<object> _commandAction;

        public CheckableWithButtonTreeViewModel(ISecObjectOrChanelDescription description, TreeItemType treeItemType, bool isRoot)
            : base(description, treeItemType, isRoot)
        {
            Command = new Gardalor.GUI.RelayCommand(o => _commandAction?.Invoke(this), o => _commandAction != null);
        }

        /// <summary>What the node's button shows (its button shows when it is set).</summary>
        public object AdditionalContent
        {
            get { return NotifyPropertyGet(() => AdditionalContent); }
            set { NotifyPropertySet(() => AdditionalContent, value); }
        }

        /// <summary>The node's button: runs the action with the node.</summary>
        public ICommand Command { get; private set; }

        public void SetCommandAction(Action<object> commandAction)
        {
            _commandAction = commandAction;
        }
    }

    /// <summary>
    /// A channel tree whose nodes can carry a button: a site that holds channels and no sites (a camera with its channels,
    /// a file with its tracks) is a Camera node.
    /// </summary>
    public class CheckableChannelTreeBuilderWithButton : CheckableChannelTreeBuilder
    {
        protected override CheckableChannelTreeViewModel CreateNode(ISecObjectOrChanelDescription description, TreeItemType treeItemType, bool isRoot)
        {
            var secObject = description as ISecObjectDescription;
            if (!isRoot && secObject != null && (secObject.ChildObject == null || !secObject.ChildObject.Any()))
                treeItemType = TreeItemType.Camera;
            return new CheckableWithButtonTreeViewModel(description, treeItemType, isRoot);
        }
    }
}
