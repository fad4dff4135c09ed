/*
 * Static lookup tables for the GridTypes layouts: each value maps to a display text, a tile count,
 * an image name, row and column counts, and the slots where tiles span several grid cells.
 * TypeCapacity is the common key: SortedGridTypes orders by it, and the two
 * GetGridType...ByChannelNum methods use it to pick the smallest layout that holds a given number
 * of channels. GetSpan, GetSpannedCells and GetColumns together let GetNumber turn a control's row
 * and column into its tile index. GetCellWidth and GetCellHeight divide a parent's size by the
 * same row and column counts.
 */
using System.Collections.Generic;
using System.Linq;
using System.Windows.Controls;

namespace CameraView.Grids
{
    public static class GridTypesHelper
    {
        /// <summary>
        /// Returns a new list on each read, so a caller can change it without affecting other
        /// callers. The list is in ascending capacity, with GridType6 and GridType3x2 both holding
        /// 6, and that order is what GetGridTypeByChannelNum needs from its input.
        /// </summary>
        public static List<GridTypes> GridTypesAllowedByDefault
        {
            get
            {
                return new List<GridTypes>
                {
                    GridTypes.GridType1,
                    GridTypes.GridType4,
                    GridTypes.GridType6,                     
                    GridTypes.GridType3x2, 
                    GridTypes.GridType7,
                    GridTypes.GridType8, 
                    GridTypes.GridType9,
                    GridTypes.GridType10,
                    GridTypes.GridType13,
                    GridTypes.GridType16
                };
            }
        }
        /// <summary>
        /// Also built fresh on each read, and it holds only GridType1.
        /// </summary>
        public static List<GridTypes> GridTypesLocked
        {
            get
            {
                return new List<GridTypes>
                {
                   GridTypes.GridType1
                };
            }
        }
        /// <summary>
        /// GridType3x2 shares the text of GridType6, and GridType4x2 shares that of GridType8. Any
        /// value not listed, such as GridTypeUnknown, falls through to the GridType1 text.
        /// </summary>
        public static string TypeDescription(GridTypes type)
        {
            switch (type)
            {
                case GridTypes.GridType1:
                    {
                        return Localization.Localization.GridType1;
                    }
                case GridTypes.GridType2:
                    {
                        return Localization.Localization.GridType2;
                    }
                case GridTypes.GridType4:
                    {
                        return Localization.Localization.GridType4;
                    }
                case GridTypes.GridType3x2:
                case GridTypes.GridType6:
                    {
                        return Localization.Localization.GridType6;
                    }
                case GridTypes.GridType7:
                    {
                        return Localization.Localization.GridType7;
                    }
                case GridTypes.GridType4x2:
                case GridTypes.GridType8:
                    {
                        return Localization.Localization.GridType8;
                    }
                case GridTypes.GridType9:
                    {
                        return Localization.Localization.GridType9;
                    }
                case GridTypes.GridType10:
                    {
                        return Localization.Localization.GridType10;
                    }
                case GridTypes.GridType12:
                    {
                        return Localization.Localization.GridType12;
                    }
                case GridTypes.GridType13:
                    {
                        return Localization.Localization.GridType13;
                    }
                case GridTypes.GridType16:
                    {
                        return Localization.Localization.GridType16;
                    }
                case GridTypes.GridType20:
                    {
                        return Localization.Localization.GridType20;
                    }
                case GridTypes.GridType24:
                    {
                        return Localization.Localization.GridType24;
                    }
                case GridTypes.GridType25:
                    {
                        return Localization.Localization.GridType25;
                    }
                case GridTypes.GridType36:
                    {
                        return Localization.Localization.GridType36;
                    }
                case GridTypes.GridType64:
                    {
                        return Localization.Localization.GridType64;
                    }
                case GridTypes.GridType100:
                    {
                        return Localization.Localization.GridType100;
                    }
            }

            return Localization.Localization.GridType1;
        }
        public static string TypeDescriptionShort(GridTypes type)
        {
            return "";
        }
        /// <summary>
        /// Gives the number of tiles a layout shows, not the number of grid slots: GridType7 has
        /// 4x4 slots but 7 tiles. Unlisted values, including GridTypeUnknown, count as 1.
        /// </summary>
        public static int TypeCapacity(GridTypes type)
        {
            switch (type)
            {
                case GridTypes.GridType1:
                    {
                        return 1;
                    }
                case GridTypes.GridType2:
                    {
                        return 2;
                    }
                case GridTypes.GridType4:
                    {
                        return 4;
                    }
                case GridTypes.GridType3x2:
                case GridTypes.GridType6:
                    {
                        return 6;
                    }
                case GridTypes.GridType7:
                    {
                        return 7;
                    }
                case GridTypes.GridType4x2:
                case GridTypes.GridType8:
                    {
                        return 8;
                    }
                case GridTypes.GridType9:
                    {
                        return 9;
                    }
                case GridTypes.GridType10:
                    {
                        return 10;
                    }
                case GridTypes.GridType12:
                    {
                        return 12;
                    }
                case GridTypes.GridType13:
                    {
                        return 13;
                    }
                case GridTypes.GridType16:
                    {
                        return 16;
                    }
                case GridTypes.GridType20:
                    {
                        return 20;
                    }
                case GridTypes.GridType24:
                    {
                        return 24;
                    }
                case GridTypes.GridType25:
                    {
                        return 25;
                    }
                case GridTypes.GridType36:
                    {
                        return 36;
                    }
                case GridTypes.GridType64:
                    {
                        return 64;
                    }
                case GridTypes.GridType100:
                    {
                        return 100;
                    }
            }
            return 1;
        }
        /// <summary>
        /// Unlike TypeDescription, this gives GridType3x2 and GridType4x2 names of their own.
        /// Unlisted values give "1".
        /// </summary>
        public static string ImageName(GridTypes type)
        {
            switch (type)
            {
                case GridTypes.GridType1:
                    {
                        return "1";
                    }
                case GridTypes.GridType2:
                    {
                        return "2";
                    }
                case GridTypes.GridType4:
                    {
                        return "4";
                    }
                case GridTypes.GridType6:
                    {
                        return "6";
                    }
                case GridTypes.GridType3x2:
                    {
                        return "3x2";
                    }
                case GridTypes.GridType7:
                    {
                        return "7";
                    }
                case GridTypes.GridType8:
                    {
                        return "8";
                    }
                case GridTypes.GridType4x2:
                    {
                        return "4x2";
                    }
                case GridTypes.GridType9:
                    {
                        return "9";
                    }
                case GridTypes.GridType10:
                    {
                        return "10";
                    }
                case GridTypes.GridType12:
                    {
                        return "12";
                    }
                case GridTypes.GridType13:
                    {
                        return "13";
                    }
                case GridTypes.GridType16:
                    {
                        return "16";
                    }
                case GridTypes.GridType20:
                    {
                        return "20";
                    }
                case GridTypes.GridType24:
                    {
                        return "24";
                    }
                case GridTypes.GridType25:
                    {
                        return "25";
                    }
                case GridTypes.GridType36:
                    {
                        return "36";
                    }
                case GridTypes.GridType64:
                    {
                        return "64";
                    }
                case GridTypes.GridType100:
                    {
                        return "100";
                    }
            }
            return "1";
        }
        /// <summary>
        /// True only for the layouts whose capacity is a perfect square. In these, every tile fills
        /// one slot and rows equal columns.
        /// </summary>
        public static bool IsEqualSizeGrid(GridTypes type)
        {
            switch (type)
            {
                case GridTypes.GridType1:
                case GridTypes.GridType4:
                case GridTypes.GridType9:
                case GridTypes.GridType16:
                case GridTypes.GridType25:
                case GridTypes.GridType36:
                case GridTypes.GridType64:
                case GridTypes.GridType100:
                    {
                        return true;
                    }
                default:
                    {
                        return false;
                    }
            }
        }
        /// <summary>
        /// Insertion sort by TypeCapacity over every declared enum value except GridTypeUnknown.
        /// Each value is placed after all entries whose capacity is not larger, so equal capacities
        /// keep the enum's declaration order; for example, GridType6 and GridType3x2 stay in the
        /// order the enum declares them. A new list is built on each read.
        /// </summary>
        public static List<GridTypes> SortedGridTypes
        {
            get
            {
                var sorted = new List<GridTypes>();
                foreach (var gridType in GridTypes.GetValues(typeof (GridTypes)))
                {
                    if((GridTypes) gridType == GridTypes.GridTypeUnknown)
                        continue;
                    int index = 0;
                    for (int i = 0; i < sorted.Count; i++)
                    {
                        if (TypeCapacity(sorted[i]) > TypeCapacity((GridTypes) gridType))
                        {
                            break;
                        }
                        index++;
                    }
                    sorted.Insert(index, (GridTypes)gridType);
                }

                return sorted;
            }
        }

        /// <summary>
        /// Walks the list in its given order and returns the first layout whose capacity is at
        /// least num, so the list must be in ascending capacity. With the default list, num 5 gives
        /// GridType6 (capacity 6), while num 20 fits nothing and returns the last entry,
        /// GridType16. An empty list throws from First().
        /// </summary>
        public static GridTypes GetGridTypeByChannelNum(int num, List<GridTypes> availableGridTypes)
        {
            var result = availableGridTypes.First();
            
            foreach (var candidate in availableGridTypes)
            {
                result = candidate;
                if (num <= TypeCapacity(candidate))
                {
                    return candidate;
                }
            }
            return result;
        }
        
        /// <summary>
        /// Same search, limited to square layouts: with the default list, num 5 skips GridType6 and
        /// returns GridType9. If no square layout fits, the last square one seen is returned. If
        /// the list holds no square layout at all, the first entry is returned even though it is
        /// not square.
        /// </summary>
        public static GridTypes GetEqualSizeGridTypeByChannelNum(int num, List<GridTypes> availableGridTypes)
        {
            var result = availableGridTypes.First();

            foreach (var candidate in availableGridTypes)
            {
                if (IsEqualSizeGrid(candidate))
                {
                    result = candidate;
                    if (num <= TypeCapacity(candidate))
                    {
                        return candidate;
                    }
                }
            }
            return result;
        }

        /// <summary>
        /// Number of extra rows and columns a spanned tile covers beyond its own slot: 1 gives a
        /// 2x2 block and 2 gives a 3x3 block. GridType8 has one 3x3 tile on its 4x4 grid, which
        /// leaves 16 - 9 + 1 = 8 tiles. Square and unlisted layouts return 0.
        /// </summary>
        public static int GetSpan(GridTypes gridType)
        {
            if(IsEqualSizeGrid(gridType))
                return 0;
            switch (gridType)
            {
                case GridTypes.GridType6:
                case GridTypes.GridType7:
                case GridTypes.GridType10:
                case GridTypes.GridType13:
                    return 1;
                case GridTypes.GridType8:
                    return 2;
                default:
                    return 0;
            }
        }

        /// <summary>
        /// Slot indices, counted row by row as row * columns + column, where a spanned tile starts.
        /// GridType7 on 4 columns has 2x2 tiles at slots 0, 2 and 8, which use 12 slots; the
        /// remaining 4 slots hold single tiles, 7 tiles in all.
        /// </summary>
        public static int[] GetSpannedCells(GridTypes gridType)
        {
            if(IsEqualSizeGrid(gridType))
                return new int[0];
            switch (gridType)
            {
                case GridTypes.GridType6:
                    return new[] { 0 };
                case GridTypes.GridType7:
                    return new[] { 0, 2, 8 };
                case GridTypes.GridType8:
                    return new[] { 0 };
                case GridTypes.GridType10:
                    return new[] { 0, 2 };
                case GridTypes.GridType13:
                    return new[] { 0 };
                default:
                    return new int[0];
            }
        }

        /// <summary>
        /// Square layouts take the rounded-up root of the capacity, so 25 gives 5. The other
        /// layouts have a fixed count per type, and unlisted values, including GridTypeUnknown,
        /// give 0.
        /// </summary>
        public static int GetColumns(GridTypes gridType)
        {
            if (IsEqualSizeGrid(gridType))
            {
                var capacity = TypeCapacity(gridType);
                return (int) System.Math.Ceiling(System.Math.Sqrt(capacity));
            }
            switch (gridType)
            {
                case GridTypes.GridType2:
                    return 2;
                case GridTypes.GridType3x2:
                case GridTypes.GridType6:
                    return 3;
                case GridTypes.GridType4x2:
                case GridTypes.GridType8: 
                case GridTypes.GridType7:
                case GridTypes.GridType10:
                case GridTypes.GridType12:
                case GridTypes.GridType13:
                    return 4;
                case GridTypes.GridType24:
                    return 6;
                case GridTypes.GridType20:
                    return 5;
            }
            return 0;
        }

        /// <summary>
        /// Mirrors GetColumns, and rows times columns gives the slot count. GridType12 has 3 x 4 =
        /// 12 slots, and GridType6 has 3 x 3 = 9 slots with one 2x2 tile, giving 6 tiles. Unlisted
        /// values give 0.
        /// </summary>
        public static int GetRows(GridTypes gridType)
        {
            if (IsEqualSizeGrid(gridType))
            {
                var capacity = TypeCapacity(gridType);
                return (int) System.Math.Ceiling(System.Math.Sqrt(capacity));
            }
            switch (gridType)
            {
                case GridTypes.GridType2:
                    return 1;
                case GridTypes.GridType3x2:
                case GridTypes.GridType4x2:
                    return 2;
                case GridTypes.GridType6:
                case GridTypes.GridType12:
                    return 3;
                case GridTypes.GridType10: 
                case GridTypes.GridType13: 
                case GridTypes.GridType20:
                case GridTypes.GridType8: 
                case GridTypes.GridType7:
                case GridTypes.GridType24:
                    return 4;
            }
            return 0;
        }

        /// <summary>
        /// Turns a control's grid position into its tile number. It counts the slots up to and
        /// including the control's own that lie under a spanned tile without being that tile's
        /// start, then subtracts that count from the slot index. Example for GridType6 (3 columns,
        /// span 1, spanned {0}) at row 1, column 2: this is slot 5, and of slots 1 to 5 only 1, 3
        /// and 4 are covered, so the result is 5 - 3 = 2.
        /// </summary>
        public static int GetNumber(GridTypes gridType, UserControl uc)
        {
            int num = 0;
            int span = GetSpan(gridType);
            var spannedCells = GetSpannedCells(gridType);
            var columns = GetColumns(gridType);
            var cell = Grid.GetRow(uc) * columns + Grid.GetColumn(uc);
            for(int i = 0; i <= cell; i++)
                foreach (var spannedCell in spannedCells)
                    if (i > spannedCell && (i - spannedCell)%columns < span + 1 && (i - spannedCell)/columns < span + 1)
                        num++;
            num = cell - num;
            return num;
        }
        public static int MaxGridTypesInClient = 10;
        /// <summary>
        /// Divides the parent's current ActualWidth in floating point and rounds up, so a
        /// 1000-pixel parent with 3 columns gives 334 per cell.
        /// </summary>
        public static int GetCellWidth(UserControl parent,GridTypes gridType, UserControl uc)
        {
            return (int)System.Math.Ceiling((double)parent.ActualWidth / GetColumns(gridType));
        }
        /// <summary>
        /// Same rounding for height over GetRows, so 600 pixels over 4 rows gives 150.
        /// </summary>
        public static int GetCellHeight(UserControl parent, GridTypes gridType, UserControl uc)
        {
            return (int)System.Math.Ceiling((double)parent.ActualHeight / GetRows(gridType));
        }
    }
}
