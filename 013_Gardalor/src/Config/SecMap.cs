using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;

namespace Gardalor.Config
{
    /// <summary>A view profile: a named grid of the given type whose cells the channels' bindings fill.</summary>
    [Serializable]
    public class SecMap
    {
        public SecMap()
        {
            Id = Guid.NewGuid();
            GridType = GridTypes._3x2;
        }

        public Guid Id { get; set; }

        public string Name { get; set; }

        public GridTypes GridType { get; set; }

        public override string ToString()
        {
            return Name;
        }
    }

    /// <summary>
    /// The layouts of a view profile's grid. The value is the number of cells (Custom: a layout of the operator's own);
    /// the description names the layout's icon (GridType{cells} or GridType{columns}x{rows}).
    /// </summary>
    public enum GridTypes
    {
        [Description("GridTypeUnknown")] Unknown = 0,
        [Description("GridTypeUnknown")] undefined = Unknown,
        [Description("GridType1")] GT_1x1 = 1,
        [Description("GridType4")] _2x2 = 4,
        [Description("GridType3x2")] _3x2 = 6,
        [Description("GridType4x2")] _4x2 = 8,
        [Description("GridType9")] _3x3 = 9,
        [Description("GridType4x3")] t3x4 = 12,
        [Description("GridType16")] _4x4 = 16,
        [Description("GridType25")] _5x5 = 25,
        [Description("GridType36")] _6x6 = 36,
        [Description("GridType64")] _8x8 = 64,
        [Description("GridTypeCustom")] Custom = 1000,
        // The names under which the players offer some of these layouts.
        [Description("GridType1")] FullScreen = GT_1x1,
        [Description("GridType4")] Grid2X_Major1 = _2x2,
        [Description("GridType3x2")] SplittedMajor1_2FullChannels1000_6 = _3x2,
        [Description("GridType9")] GridGolden3X3 = _3x3,
        [Description("GridType16")] Grid4X4 = _4x4
    }

    public static class GridTypesHelper
    {
        /// <summary>The layouts an operator may choose, smallest first.</summary>
        public static IEnumerable<GridTypes> SortedGridTypes
        {
            get
            {
                return Enum.GetValues(typeof(GridTypes)).Cast<GridTypes>().Distinct()
                    .Where(t => t != GridTypes.Unknown && t != GridTypes.Custom).OrderBy(TypeCapacity).ToList();
            }
        }

        /// <summary>The layouts that the product does not offer (shown, not chosen).</summary>
        public static List<GridTypes> GridTypesLocked
        {
            get { return new List<GridTypes>(); }
        }

        /// <summary>How many channels the layout shows.</summary>
        public static int TypeCapacity(this GridTypes type)
        {
            return type == GridTypes.Custom ? 64 : (int)type;
        }

        /// <summary>The short name of the layout: "3x2", "9", ...</summary>
        public static string TypeDescriptionShort(GridTypes type)
        {
            return type.ToString().TrimStart('_', 't').Replace("GT_", string.Empty);
        }

        /// <summary>The smallest layout that holds the given number of channels (the largest when none does).</summary>
        /// <summary>The smallest of the layouts that holds the given number of channels (the largest of them when none does).</summary>
        public static GridTypes GetGridTypeByChannelNum(int channelsCount, List<GridTypes> gridTypes)
        {
            var types = gridTypes.OrderBy(TypeCapacity).ToList();
            return types.FirstOrDefault(t => TypeCapacity(t) >= channelsCount) == default(GridTypes)
                ? types.Last()
                : types.First(t => TypeCapacity(t) >= channelsCount);
        }

        public static GridTypes GetGridTypeWithSuitableCapacity(int capacity)
        {
            var types = SortedGridTypes.ToList();
            return types.FirstOrDefault(t => TypeCapacity(t) >= capacity) == default(GridTypes)
                ? types.Last()
                : types.First(t => TypeCapacity(t) >= capacity);
        }
    }
}

namespace Gardalor.Config
{
    /// <summary>A sequence of view profiles that the client switches through, one every Interval seconds.</summary>
    [Serializable]
    public class SecMapsSwitcher
    {
        public SecMapsSwitcher()
        {
            Id = Guid.NewGuid();
            Maps = new List<SecMap>();
        }

        public Guid Id { get; set; }

        public string Name { get; set; }

        /// <summary>Seconds between two profiles.</summary>
        public int Interval { get; set; }

        public List<SecMap> Maps { get; set; }

        public override string ToString()
        {
            return Name;
        }
    }

    /// <summary>Where a channel stands in a view profile: the profile and the cell.</summary>
    [Serializable]
    public class SecMapPosition
    {
        public SecMap secMap;

        public int index;
    }

    public partial class ChannelBindings
    {
        /// <summary>The view profiles that show the channel, each with the channel's cell.</summary>
        public List<SecMapPosition> MapsList { get; set; } = new List<SecMapPosition>();

        public bool MapContainsSecMap(SecMap map)
        {
            return map != null && MapsList.Any(p => p.secMap.Id == map.Id);
        }

        /// <summary>The channel's cell in the profile; -1 when the profile does not show it.</summary>
        public int MapIndexBySecMap(SecMap map)
        {
            var position = map == null ? null : MapsList.FirstOrDefault(p => p.secMap.Id == map.Id);
            return position == null ? -1 : position.index;
        }

        public void MapRemoveSecMap(SecMap map)
        {
            if (map != null)
                MapsList.RemoveAll(p => p.secMap.Id == map.Id);
        }
    }

    public partial class CommonConfig
    {
        /// <summary>The sequences of view profiles.</summary>
        public List<SecMapsSwitcher> SecMapsSwitchers { get; set; } = new List<SecMapsSwitcher>();

        public void AddMap(SecMap map)
        {
            SecMaps.Add(map);
        }

        /// <summary>Removes the profile, from the channels that it shows and from the sequences too.</summary>
        public void RemoveMap(SecMap map)
        {
            SecMaps.Remove(map);
            foreach (var bindings in ChannelsBindings.Values)
                bindings.MapRemoveSecMap(map);
            foreach (var switcher in SecMapsSwitchers)
                switcher.Maps.RemoveAll(m => m.Id == map.Id);
            foreach (var group in UserGroups)
                group.AllowedSecMaps.Remove(map.Id);
        }

        public void MoveMapUp(SecMap map)
        {
            MoveInList(SecMaps, map, -1);
        }

        public void MoveMapDown(SecMap map)
        {
            MoveInList(SecMaps, map, 1);
        }

        public void AddMapSwitcher(SecMapsSwitcher switcher)
        {
            SecMapsSwitchers.Add(switcher);
        }

        public void RemoveMapSwitcher(SecMapsSwitcher switcher)
        {
            SecMapsSwitchers.Remove(switcher);
        }

        /// <summary>Moves the sequence one place up in the list of sequences.</summary>
        public void MoveMapsSwitcherUp(SecMapsSwitcher switcher)
        {
            MoveInList(SecMapsSwitchers, switcher, -1);
        }

        /// <summary>Moves the sequence one place down in the list of sequences.</summary>
        public void MoveMapsSwitcherDown(SecMapsSwitcher switcher)
        {
            MoveInList(SecMapsSwitchers, switcher, 1);
        }

        /// <summary>Moves the item one place up (-1) or down (1); an item at the end it would leave, or not in the list, stays.</summary>
        private static void MoveInList<T>(List<T> list, T item, int offset)
        {
            var index = list.IndexOf(item);
            var newIndex = index + offset;
            if (index < 0 || newIndex < 0 || newIndex >= list.Count)
                return;
            list.RemoveAt(index);
            list.Insert(newIndex, item);
        }

        /// <summary>Puts the channel in the cell of the profile (in place of where it stood there before).</summary>
        public void BindChannelToMap(Guid channelId, SecMap map, int index)
        {
            ChannelBindings bindings;
            if (!ChannelsBindings.TryGetValue(channelId, out bindings))
            {
                bindings = new ChannelBindings();
                ChannelsBindings[channelId] = bindings;
            }
            bindings.MapRemoveSecMap(map);
            bindings.MapsList.Add(new SecMapPosition { secMap = map, index = index });
        }

        public void UnbindChannelFromMap(Guid channelId, SecMap map)
        {
            ChannelBindings bindings;
            if (ChannelsBindings.TryGetValue(channelId, out bindings))
                bindings.MapRemoveSecMap(map);
        }
    }
}
