/*
 * Shows a grid-layout button whose picture and tooltip come from GridTypesHelper for its GridType.
 * Loading and mouse leave show the normal image, and mouse enter swaps in the image with the "_a"
 * suffix. A left click builds a DynamicGrid set to the same type and passes it to GridSelected
 * listeners. GridType is read at each of these moments, while the tooltip is set only once at
 * load.
 */
namespace CameraView.Grids
{
    using System;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Input;
    using System.Windows.Media.Imaging;

    public partial class GridButton : Grid
    {
        #region Properties

        public GridTypes GridType { get; set; }

        #endregion

        /// <summary>
        /// Событие выбора типа окна видео
        /// </summary>
        public event GridSelectedEventHandler GridSelected;

        #region Constructors

        public GridButton()
        {
            InitializeComponent();
        }

        #endregion

        #region Handlers

        private void Button_MouseEnter(object sender, MouseEventArgs e)
        {
            string name = GridTypesHelper.ImageName(GridType);
            // The file name comes from ImageName plus "_a.png", under
            // /CameraView;component/Images/Grids/.
            var bi = new BitmapImage(new Uri("/CameraView;component/Images/Grids/" + name + "_a.png",
                                             UriKind.Relative));
            Image.Source = bi;
        }

        private void Button_MouseLeave(object sender, MouseEventArgs e)
        {
            string name = GridTypesHelper.ImageName(GridType);
            var bi = new BitmapImage(new Uri("/CameraView;component/Images/Grids/" + name + ".png",
                                             UriKind.Relative));
            Image.Source = bi;
        }

        private void Button_Loaded(object sender, RoutedEventArgs e)
        {
            string name = GridTypesHelper.ImageName(GridType);
            var bi = new BitmapImage(new Uri("/CameraView;component/Images/Grids/" + name + ".png",
                                             UriKind.Relative));
            Image.Source = bi;
            Tooltip.Content = GridTypesHelper.TypeDescription(GridType);
        }

        private void Grid_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // Each click creates a new DynamicGrid, so every selection hands listeners a separate
            // instance.
            var grid = new DynamicGrid();
            grid.SetGridType(GridType);

            if (GridSelected != null)
                GridSelected(this, new GridSelectedEventAgrs() {Grid = grid});
        }

        #endregion
    }
}
