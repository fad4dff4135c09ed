/*
 * Describes each GridTypes layout for a camera-view grid: its cell count, localized label, image
 * key, row and column counts, and which cells are enlarged blocks. It uses these to pick a layout
 * for a channel count and to place and size cells. TypeCapacity and IsEqualSizeGrid are the base
 * tables the selection, sorting and layout methods build on. GetNumber combines GetSpan,
 * GetSpannedCells and GetColumns to turn a control's Grid row and column into its position among
 * visible cells, and GetCellWidth and GetCellHeight divide the parent's size by the same counts.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using CameraView;
using CameraView.Localization;

namespace CameraView.Grids
{
  public static class GridTypesHelper
  {
    /// <summary>
    /// Ten layouts in ascending capacity order (1, 4, 6, 6, 7, 8, 9, 10, 13, 16), the order
    /// GetGridTypeByChannelNum needs to return the smallest layout that fits; a new list is built
    /// on every read.
    /// </summary>
    public static List<GridTypes> GridTypesAllowedByDefault
    {
      get
      {
        return new List<GridTypes>()
            {
                GridTypes.GridType1, GridTypes.GridType4, GridTypes.GridType6, GridTypes.GridType3x2, GridTypes.GridType7, GridTypes.GridType8,
                GridTypes.GridType9, GridTypes.GridType10, GridTypes.GridType13, GridTypes.GridType16
            };
      }
    }


    /// <summary>
    /// Holds only GridType1; a new list is returned on every read.
    /// </summary>
    public static List<GridTypes> GridTypesLocked
    {
      get
      {
        return new List<GridTypes>() { GridTypes.GridType1 };
      }
    }


    /// <summary>
    /// Set to 10, matching the number of entries in GridTypesAllowedByDefault; it is a writable
    /// public field, not a constant.
    /// </summary>
    public static int MaxGridTypesInClient = 10;

    /// <summary>
    /// Returns the label from the generated Localization resources, looked up with their current
    /// Culture.
    /// </summary>
    public static string TypeDescription(GridTypes type)
    {
      switch (type)
      {
        case GridTypes.GridType1:
          return Localization.Localization.GridType1;
        case GridTypes.GridType2:
          return Localization.Localization.GridType2;
        case GridTypes.GridType4:
          return Localization.Localization.GridType4;
        case GridTypes.GridType6:
        // 3x2 shares the six-cell label, although GetColumns and GetRows lay it out as 3 by 2
        // rather than GridType6's 3 by 3 with one enlarged block.
        case GridTypes.GridType3x2:
          return Localization.Localization.GridType6;

        case GridTypes.GridType7:
          return Localization.Localization.GridType7;
        case GridTypes.GridType8:
        // Likewise 4x2 shares the eight-cell label with GridType8.
        case GridTypes.GridType4x2:
          return Localization.Localization.GridType8;
        case GridTypes.GridType9:
          return Localization.Localization.GridType9;
        case GridTypes.GridType10:
          return Localization.Localization.GridType10;
        case GridTypes.GridType12:
          return Localization.Localization.GridType12;
        case GridTypes.GridType13:
          return Localization.Localization.GridType13;
        case GridTypes.GridType16:
          return Localization.Localization.GridType16;
        case GridTypes.GridType20:
          return Localization.Localization.GridType20;
        case GridTypes.GridType24:
          return Localization.Localization.GridType24;
        case GridTypes.GridType25:
          return Localization.Localization.GridType25;
        case GridTypes.GridType36:
          return Localization.Localization.GridType36;
        case GridTypes.GridType64:
          return Localization.Localization.GridType64;
        case GridTypes.GridType100:
          return Localization.Localization.GridType100;

        // Any unlisted value, GridTypeUndefined included, falls back to the single-cell label.
        default:
          return Localization.Localization.GridType1;
      }
    }

    public static string TypeDescriptionShort(GridTypes type)
    {
      return "";
    }

    /// <summary>
    /// Number of video cells a layout shows, counting each enlarged block as one cell.
    /// </summary>
    public static int TypeCapacity(GridTypes type)
    {
      switch (type)
      {
        case GridTypes.GridType1:
          return 1;
        case GridTypes.GridType2:
          return 2;
        case GridTypes.GridType4:
          return 4;
        case GridTypes.GridType6:
        case GridTypes.GridType3x2:
          return 6;

        case GridTypes.GridType7:
          return 7;
        case GridTypes.GridType8:
        case GridTypes.GridType4x2:
          return 8;
        case GridTypes.GridType9:
          return 9;
        case GridTypes.GridType10:
          return 10;
        case GridTypes.GridType12:
          return 12;
        case GridTypes.GridType13:
          return 13;
        case GridTypes.GridType16:
          return 16;
        case GridTypes.GridType20:
          return 20;
        case GridTypes.GridType24:
          return 24;
        case GridTypes.GridType25:
          return 25;
        case GridTypes.GridType36:
          return 36;
        case GridTypes.GridType64:
          return 64;
        case GridTypes.GridType100:
          return 100;

        // Unlisted values, GridTypeUndefined included, count as one cell.
        default:
          return 1;
      }
    }

    /// <summary>
    /// Unlike TypeDescription, 3x2 and 4x2 get their own keys instead of sharing those of 6 and 8.
    /// </summary>
    public static string ImageName(GridTypes type)
    {
      switch (type)
      {
        case GridTypes.GridType1:
          return "1";
        case GridTypes.GridType2:
          return "2";
        case GridTypes.GridType4:
          return "4";
        case GridTypes.GridType6:
          return "6";

        case GridTypes.GridType7:
          return "7";
        case GridTypes.GridType8:
          return "8";
        case GridTypes.GridType9:
          return "9";
        case GridTypes.GridType10:
          return "10";
        case GridTypes.GridType12:
          return "12";
        case GridTypes.GridType13:
          return "13";
        case GridTypes.GridType16:
          return "16";
        case GridTypes.GridType20:
          return "20";
        case GridTypes.GridType24:
          return "24";
        case GridTypes.GridType25:
          return "25";
        case GridTypes.GridType36:
          return "36";
        case GridTypes.GridType3x2:
          return "3x2";
        case GridTypes.GridType4x2:
          return "4x2";
        case GridTypes.GridType64:
          return "64";
        case GridTypes.GridType100:
          return "100";

        default:
          return "1";
      }
    }

    /// <summary>
    /// True only for the square counts 1, 4, 9, 16, 25, 36, 64 and 100; for these GetColumns and
    /// GetRows both take ceil(sqrt(capacity)) and GetSpan and GetSpannedCells return nothing.
    /// </summary>
    public static bool IsEqualSizeGrid(GridTypes type)
    {
      switch (type)
      {
        case GridTypes.GridType1:
          return true;
        case GridTypes.GridType4:
          return true;
        case GridTypes.GridType9:
          return true;
        case GridTypes.GridType16:
          return true;
        case GridTypes.GridType25:
          return true;
        case GridTypes.GridType36:
          return true;
        case GridTypes.GridType64:
          return true;
        case GridTypes.GridType100:
          return true;
        default:
          return false;
      }
    }

    /// <summary>
    /// Every value except GridTypeUndefined, ordered by capacity with a stable insertion sort: each
    /// value goes after all entries of equal or lower capacity, so GridType6 and GridType3x2 keep
    /// the order Enum.GetValues gives them.
    /// </summary>
    public static List<GridTypes> SortedGridTypes
    {
      get
      {
        List<GridTypes> sorted = new List<GridTypes>();
        foreach (GridTypes type in Enum.GetValues(typeof(GridTypes)))
        {
          if (type != GridTypes.GridTypeUndefined)
          {
            // i ends as the count of leading entries not larger than the new one; inserting
            // capacity 8 into [1, 2, 4, 6, 6, 7, 9] stops at 9 with i = 6.
            int i = 0;
            for (int j = 0; j < sorted.Count; j++)
            {
              if (GridTypesHelper.TypeCapacity(sorted[j]) > GridTypesHelper.TypeCapacity(type))
                break;
              ++i;
            }
            sorted.Insert(i, type);
          }
        }
        return sorted;
      }
    }

    /// <summary>
    /// Returns the first entry, in list order, whose capacity is at least num, so it is the
    /// smallest fitting layout only if the list is sorted by capacity. An empty list makes First()
    /// throw InvalidOperationException. With GridTypesAllowedByDefault, num 5 gives GridType6.
    /// </summary>
    public static GridTypes GetGridTypeByChannelNum(int num, List<GridTypes> availableGridTypes)
    {
      GridTypes widestScreen = availableGridTypes.First();
      foreach (GridTypes type in availableGridTypes)
      {
        widestScreen = type;
        if (num <= GridTypesHelper.TypeCapacity(type))
          return type;
      }
      // Reached only when num exceeds every capacity, giving the last entry; num 20 against the
      // default list yields GridType16.
      return widestScreen;
    }

    /// <summary>
    /// Same search limited to equal-size layouts: num 5 against GridTypesAllowedByDefault skips 6,
    /// 3x2, 7 and 8 and returns GridType9.
    /// </summary>
    public static GridTypes GetEqualSizeGridTypeByChannelNum(int num, List<GridTypes> availableGridTypes)
    {
      GridTypes widestScreen = availableGridTypes.First();
      foreach (GridTypes type in availableGridTypes)
      {
        if (IsEqualSizeGrid(type))
        {
          widestScreen = type;
          if (num <= GridTypesHelper.TypeCapacity(type))
            return type;
        }
      }
      // Last equal-size entry if none fits; if the list has no equal-size entry, this is still the
      // first entry, which is then not equal-size.
      return widestScreen;
    }

    /// <summary>
    /// Extra rows and columns each enlarged block covers beyond its top-left cell: 1 means a 2 by 2
    /// block, 2 a 3 by 3 block.
    /// </summary>
    public static int GetSpan(GridTypes gridType)
    {
      if (IsEqualSizeGrid(gridType)) return 0;

      switch (gridType)
      {
        case GridTypes.GridType6:
        case GridTypes.GridType7:
        case GridTypes.GridType10:
        case GridTypes.GridType13:
          return 1;

        // GridType8 is a 4 by 4 grid with one 3 by 3 block at cell 0 and 7 single cells: 1 + 7 =
        // 8.
        case GridTypes.GridType8:
          return 2;

        default: return 0;
      }
    }


    /// <summary>
    /// Row-major indices (row * GetColumns + column) of each block's top-left cell.
    /// </summary>
    public static int[] GetSpannedCells(GridTypes gridType)
    {
      if (IsEqualSizeGrid(gridType)) return new int[] { };

      switch (gridType)
      {
        case GridTypes.GridType6:
          return new[] { 0 };

        case GridTypes.GridType7:
          // GridType7's 4 by 4 grid has 2 by 2 blocks at 0, 2 and 8 covering 12 cells, so 3 + 4 =
          // 7 cells.
          return new[] { 0, 2, 8 };

        case GridTypes.GridType8:
          return new[] { 0 };

        case GridTypes.GridType10:
          return new[] { 0, 2 };

        case GridTypes.GridType13:
          return new[] { 0 };

        default:
          return new int[] { };
      }
    }

    /// <summary>
    /// Equal-size layouts use ceil(sqrt(capacity)), e.g. 25 gives 5.
    /// </summary>
    public static int GetColumns(GridTypes gridType)
    {
      if (IsEqualSizeGrid(gridType))
      {
        var availansewers = TypeCapacity(gridType);
        var cols = (int)Math.Ceiling(Math.Sqrt(availansewers));
        return cols;
      }
      else
        switch (gridType)
        {
          case GridTypes.GridType2:
            return 2;
          case GridTypes.GridType6:
          case GridTypes.GridType3x2:
            return 3;
          case GridTypes.GridType7:
          case GridTypes.GridType8:
          case GridTypes.GridType10:
          case GridTypes.GridType12:
          case GridTypes.GridType13:
          case GridTypes.GridType4x2:
            return 4;
          case GridTypes.GridType20:
            return 5;
          case GridTypes.GridType24:
            return 6;

          default:
            // Values not listed, such as GridTypeUndefined, give 0 columns.
            return 0;
        }
    }


    /// <summary>
    /// GridType12 is 4 columns by 3 rows; 20 and 24 are 5 and 6 columns by 4 rows.
    /// </summary>
    public static int GetRows(GridTypes gridType)
    {
      if (IsEqualSizeGrid(gridType))
      {
        var avAnsinRow = TypeCapacity(gridType);
        var rows = (int)Math.Ceiling(Math.Sqrt(avAnsinRow));
        return rows;
      }
      switch (gridType)
      {
        case GridTypes.GridType2:
          return 1;
        case GridTypes.GridType6:
        case GridTypes.GridType12:
          return 3;
        case GridTypes.GridType7:
        case GridTypes.GridType8:
        case GridTypes.GridType10:
        case GridTypes.GridType13:
        case GridTypes.GridType20:
        case GridTypes.GridType24:
          return 4;
        case GridTypes.GridType3x2:
        case GridTypes.GridType4x2:
          return 2;
        default:
          return 0;
      }
    }


    /// <summary>
    /// Returns uc's 0-based position among visible cells: its row-major index uCs, read from the
    /// WPF Grid attached properties, minus the cells up to and including uCs that lie under a block
    /// but are not its top-left cell.
    /// </summary>
    public static int GetNumber(GridTypes gridType, System.Windows.Controls.UserControl uc)
    {
      int number = 0;
      var product = GetSpan(gridType);
      var spanedCells = GetSpannedCells(gridType);
      var colQty = GetColumns(gridType);
      var uCs = Grid.GetRow(uc) * colQty + Grid.GetColumn(uc);

      for (var i = 0; i <= uCs; i++)
      {
        foreach (var spanedCell in spanedCells)
        {
          // Cell i is hidden when it follows spanedCell and its offset lies within span + 1
          // columns and rows. For GridType7's block at 2 (4 columns, span 1), cell 7 has offset 5:
          // 5 % 4 = 1 and 5 / 4 = 1, both below 2.
          if (i > spanedCell && (i - spanedCell) % colQty < product + 1 && (i - spanedCell) / colQty < product + 1)
          {
            number += 1;
          }
        }
      }

      // For GridType6 (3 columns, block at 0), a control at row 1, column 2 has uCs = 5; cells 1,
      // 3 and 4 are hidden, so it is number 2.
      number = uCs - number;
      return number;
    }


    /// <summary>
    /// Rounded up: ActualWidth 1000 across 3 columns gives 334.
    /// </summary>
    public static int GetCellWidth(UserControl parent, GridTypes gridType, System.Windows.Controls.UserControl uc)
    {
      return (int)Math.Ceiling(parent.ActualWidth / GetColumns(gridType));
    }

    /// <summary>
    /// Same with GetRows: 600 across 4 rows gives 150.
    /// </summary>
    public static int GetCellHeight(UserControl parent, GridTypes gridType, System.Windows.Controls.UserControl uc)
    {
      return (int)Math.Ceiling(parent.ActualHeight / GetRows(gridType));
    }
  }
}
