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
        public static int TypeCapacity(GridTypes type)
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
