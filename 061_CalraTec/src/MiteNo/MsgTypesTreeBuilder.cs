namespace MiteNo
{
    using System.Collections.Generic;
    using System.Collections.ObjectModel;
    using System.ComponentModel;
    using System.Linq;
    using SyteLin.BeltaNo.DAL.Entities.Entity.Log;

    /// <summary>
    /// The message-type filter as the settings view shows it: a node per type of the service, under
    /// it a node per subtype, each checked when its entries become events. A type whose subtypes
    /// are all checked (or that has none and is checked) is allowed whole; otherwise its checked
    /// subtypes are.
    /// </summary>
    class MsgTypesTreeBuilder
    {
        public ObservableCollection<MsgTypeNode> Nodes { get; } = new ObservableCollection<MsgTypeNode>();

        public bool AreAllTypesAllowed
        {
            get { return Nodes.All(IsAllowedWhole); }
        }

        public void BuildTree(IEnumerable<LogMessageTypeSlimInfo> types, IEnumerable<LogMessageSubtypeSlimInfo> subTypes, MsgTypeFilterSettings settings)
        {
            Nodes.Clear();
            foreach (var type in types)
            {
                bool typeAllowed = settings.AllowAllEvents || settings.AllowedLogMsgTypes.Contains((int)type.Id);
                var node = new MsgTypeNode((int)type.Id, type.Name);
                foreach (var subType in subTypes.Where(s => s.Type == type.Id))
                {
                    node.Children.Add(new MsgTypeNode((int)subType.Id, subType.Name)
                    {
                        IsChecked = typeAllowed || settings.AllowedMsgSubTypes.Contains((int)subType.Id)
                    });
                }
                if (node.Children.Count == 0)
                {
                    node.IsChecked = typeAllowed;
                }
                Nodes.Add(node);
            }
        }

        public IEnumerable<int> GetAllowedTypeIdentifiers()
        {
            return Nodes.Where(IsAllowedWhole).Select(node => node.Id);
        }

        public IEnumerable<int> GetAllowedSubTypeIdentifiers()
        {
            return Nodes.Where(node => !IsAllowedWhole(node)).SelectMany(node => node.Children).Where(child => child.IsChecked).Select(child => child.Id);
        }

        static bool IsAllowedWhole(MsgTypeNode node)
        {
            return node.Children.Count == 0 ? node.IsChecked : node.Children.All(child => child.IsChecked);
        }
    }

    /// <summary>A type or subtype in the filter's tree; checking a type checks its subtypes.</summary>
    class MsgTypeNode : INotifyPropertyChanged
    {
        bool _isChecked;

        public MsgTypeNode(int id, string name)
        {
            Id = id;
            Name = name;
        }

        public int Id { get; }

        public string Name { get; }

        public ObservableCollection<MsgTypeNode> Children { get; } = new ObservableCollection<MsgTypeNode>();

        public bool IsChecked
        {
            get { return _isChecked; }
            set
            {
                _isChecked = value;
                foreach (var child in Children)
                {
                    child.IsChecked = value;
                }
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(IsChecked)));
            }
        }

        public event PropertyChangedEventHandler PropertyChanged;
    }
}
