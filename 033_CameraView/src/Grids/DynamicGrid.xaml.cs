/*
 * Lays out user controls in a Grid whose row count, column count, span size and list of enlarged
 * cells all come from a GridTypes value via GridTypesHelper. Each added control is wrapped in a
 * DraggableGridItem and placed by a row-major cell number, and a cell listed as spanned covers a
 * square of 1 + _span rows and columns. When a dragged wrapper's shifted center falls inside
 * another wrapper, the two swap cells and spans (wrappers and inner controls alike), pixel
 * geometry is recomputed and Rearranged is raised. SetGridType has to run before children are
 * added, because placement divides by Columns.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Ink;
using System.Windows.Media.Animation;
using System.Linq;


namespace CameraView.Grids
{
    public delegate void GridSelectedEventHandler(object sender, GridSelectedEventAgrs args);

    public partial class DynamicGrid : UserControl
    {
        /// <summary>
        /// Only SetGridType assigns this; until then it holds GridTypeUnknown.
        /// </summary>
        private GridTypes _gridType;

        /// <summary>
        /// Row-major cell indexes (row * Columns + column) whose occupants span extra cells; the
        /// empty default means no cell spans.
        /// </summary>
        private int[] _spannedNumbers = new int[0];

        /// <summary>
        /// Number of extra rows and columns a spanned cell covers beyond its own, so a value of 1
        /// gives a 2x2 block.
        /// </summary>
        private int _span = 0;
        private int _rows = 0;
        private int _columns = 0;
        
        public GridTypes GridType { get { return _gridType; }}

        public DynamicGrid()
        {
            
            InitializeComponent();
        }

        /// <summary>
        /// Each set rebuilds the row definitions from scratch, and a new RowDefinition takes an
        /// equal star share of the height.
        /// </summary>
        public int Rows
        {
            get { return _rows; }
            set
            {
                _rows = value;
                LayoutRoot.RowDefinitions.Clear();
                for (int i = 0; i < _rows; ++i)
                {
                    LayoutRoot.RowDefinitions.Add(new RowDefinition());
                }
            }
        }

        public int Columns
        {
            get { return _columns; }
            set
            {
                _columns = value;
                LayoutRoot.ColumnDefinitions.Clear();
                for (int i = 0; i < _columns; ++i)
                {
                    LayoutRoot.ColumnDefinitions.Add(new ColumnDefinition());
                }
            }
        }

        public event EventHandler Rearranged;

        /// <summary>
        /// Maps a child's ordinal to a free cell by counting cells already covered by spanned
        /// blocks; the loop bound grows as insertNumber grows, so each skip pushes the scan
        /// further. Example with 3 columns, _span 1 and spanned {0} (covering 0, 1, 3, 4): number 1
        /// gets +1 at i=1 and returns 2, while number 2 gets +1 at i=1, 3 and 4 and returns 5.
        /// </summary>
        private int GetInsertNumber(int number)
        {
            var insertNumber = number;
            for (int i = 0; i <= insertNumber; i++)
            {
                insertNumber += _spannedNumbers.Count(spannedCell => i > spannedCell && ((i - spannedCell) % Columns) < (_span + 1) && (i - spannedCell) / Columns < (_span + 1));
            }
            return insertNumber;

        }

        /// <summary>
        /// Ordinal 0 is placed straight into cell 0, and every other ordinal is first shifted past
        /// spanned blocks.
        /// </summary>
        public void AddChild(UserControl control, int number)
        {

            if (number == 0)
            {
                AddChildToCell(control, number);
                return;
            }

            AddChildToCell(control, GetInsertNumber(number));

        }

        /// <summary>
        /// Handles a wrapper's Moved event by hit-testing its center, shifted by its current drag
        /// translation, against every other wrapper. Only the first wrapper hit is swapped with it.
        /// </summary>
        private void cc_Moved(object sender, EventArgs e)
        {
            try
            {
                DraggableGridItem target = sender as DraggableGridItem;
                if (target == null)
                {
                    return;
                }

                foreach (UIElement child in LayoutRoot.Children)
                {
                    var item = child as DraggableGridItem;

                    if (item != null && item != target && item.ContainsPoint(
                                                           new Point(target.Center.X + target.LocalTranslateTransform.X,
                                                                     target.Center.Y + target.LocalTranslateTransform.Y)))
                    {
                        //logical positions
                        var targetRow = Grid.GetRow(target);
                        var targetColumn = Grid.GetColumn(target);
                        var targetRowSpan = Grid.GetRowSpan(target);
                        var targetColumnSpan = Grid.GetColumnSpan(target);
                        var itemRowSpan = Grid.GetRowSpan(item);
                        var itemColumnSpan = Grid.GetColumnSpan(item);
                        var itemRow = Grid.GetRow(item);
                        var itemColumn = Grid.GetColumn(item);

                        // All eight attached values are read before any is written, so each
                        // element receives the other's original cell and spans.
                        Grid.SetRow(target, itemRow);
                        Grid.SetColumn(target, itemColumn);
                        Grid.SetRowSpan(target, itemRowSpan);
                        Grid.SetColumnSpan(target, itemColumnSpan);
                        Grid.SetRow(item, targetRow);
                        Grid.SetColumn(item, targetColumn);
                        Grid.SetRowSpan(item, targetRowSpan);
                        Grid.SetColumnSpan(item, targetColumnSpan);

                        //display positions
                        var tgtSrc = target.GetChildren()[0] as UserControl;
                        var itemView = item.GetChildren()[0] as UserControl;

                        // AddChild set Grid attached properties on the inner controls as well, so
                        // they are swapped too, keeping them in the same cells as their wrappers.
                        Grid.SetRow(tgtSrc, itemRow);
                        Grid.SetColumn(tgtSrc, itemColumn);
                        Grid.SetRowSpan(tgtSrc, itemRowSpan);
                        Grid.SetColumnSpan(tgtSrc, itemColumnSpan);
                        Grid.SetRow(itemView, targetRow);
                        Grid.SetColumn(itemView, targetColumn);
                        Grid.SetRowSpan(itemView, targetRowSpan);
                        Grid.SetColumnSpan(itemView, targetColumnSpan);
                        // Refreshes the stored centers and corners so the next hit test uses the
                        // new cells.
                        UpdatePositions();

                        if (Rearranged != null)
                        {
                            Rearranged(this, new EventArgs());
                        }

                        break;
                    }

                }
            }
            catch(Exception ex)
            {
                // Any failure during the swap is logged, and the event does not throw to the
                // caller.
                SolveTro.SLogger.LogException(ex);
            }
            
        }

        /// <summary>
        /// Row-major split, e.g. cell 5 with 3 columns gives row 1, column 2; Columns must be
        /// nonzero or the division throws.
        /// </summary>
        void AddChildToCell(UserControl control, int number)
        {
            int row = number / Columns;
            int column = number % Columns;
            AddChild(control, row, column);
        }

        /// <summary>
        /// Wraps the control, subscribes to its drag events and adds the wrapper, then gives both
        /// wrapper and control a (1 + _span) square span if the cell is listed as spanned.
        /// </summary>
        private void AddChild(UserControl control, int row, int column)
        {
            var cc = new DraggableGridItem();
            cc.Moved += cc_Moved;
            cc.StartDragging += grid_StartDragging;
            cc.AddChild(control);
            LayoutRoot.Children.Add(cc);
            
            foreach (var spannedCell in _spannedNumbers)
            {
                if (row * Columns + column == spannedCell)
                {
                    Grid.SetColumnSpan(control, 1 + _span);
                    Grid.SetRowSpan(control, 1 + _span);

                    Grid.SetColumnSpan(cc, 1 + _span);
                    Grid.SetRowSpan(cc, 1 + _span);
                }
            }
      
            // Row and column go on both elements, because cc_Moved and UpdatePositions read them
            // from the wrapper while the inner control carries its own.
            Grid.SetRow(control, row);
            Grid.SetColumn(control, column);
            Grid.SetRow(cc, row);
            Grid.SetColumn(cc, column);
        }

        /// <summary>
        /// Refreshes geometry at drag start so the hit test in cc_Moved sees the current layout
        /// size.
        /// </summary>
        void grid_StartDragging(object sender, EventArgs e)
        {
            UpdatePositions();
        }

        /// <summary>
        /// Removes the wrapper whose first child is the control; if no wrapper matches, it tries to
        /// remove the control itself from the grid.
        /// </summary>
        public void RemoveChild(UserControl control)
        {
            var wrapper = LayoutRoot.Children.OfType<DraggableGridItem>()
                                    .FirstOrDefault(i => i.GetChildren()[0] as UserControl == control);
            LayoutRoot.Children.Remove(wrapper != null ? (UIElement)wrapper : control);
        }


        /// <summary>
        /// Rows and Columns rebuild the definitions, while children already placed keep their old
        /// attached cells and spans.
        /// </summary>
        public void SetGridType(GridTypes type)
        {
            _gridType = type;

            Rows = GridTypesHelper.GetRows(type);
            Columns = GridTypesHelper.GetColumns(type);
            _span = GridTypesHelper.GetSpan(type);
            _spannedNumbers = GridTypesHelper.GetSpannedCells(type);
        }

        /// <summary>
        /// Removes every wrapper but keeps the row and column definitions, so children can be added
        /// again without another SetGridType.
        /// </summary>
        public void ClearChildren()
        {
            LayoutRoot.Children.Clear();
        }

        /// <summary>
        /// Treats the rows and columns as equal slices of the actual size. Example: width 900 with
        /// 3 columns and an item at column 1 spanning 2 gives center X 450, Corner1 X 300 and
        /// Corner2 X 900, so the center is that of the top-left cell only.
        /// </summary>
        public void UpdatePositions()
        {
            var rows = LayoutRoot.RowDefinitions.Count;
            var columns = LayoutRoot.ColumnDefinitions.Count;

            foreach (UIElement child in LayoutRoot.Children)
            {
                var item = child as DraggableGridItem;

                if (item != null)
                {
                    var rrr = Grid.GetRow(item);
                    var col = Grid.GetColumn(item);
                    var rs = Grid.GetRowSpan(item);
                    var cs = Grid.GetColumnSpan(item);

                    item.Center =
                        new Point(LayoutRoot.ActualWidth/columns*col + (LayoutRoot.ActualWidth/columns)* 0.5,
                                  LayoutRoot.ActualHeight/rows*rrr + LayoutRoot.ActualHeight/rows*0.5);
                    item.Corner1 = new Point(LayoutRoot.ActualWidth/columns*col, LayoutRoot.ActualHeight/rows*rrr);
                    item.Corner2 = new Point(LayoutRoot.ActualWidth/columns*(col+cs), LayoutRoot.ActualHeight/rows*(rrr+rs));

                }

            }
        }

        /// <summary>
        /// Actual sizes are zero before layout, so geometry is first computed once the grid has
        /// loaded.
        /// </summary>
        private void LayoutRoot_OnLoaded(object sender, RoutedEventArgs e)
        {
            UpdatePositions();
        }
    }

}
