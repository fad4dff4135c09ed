/*
 * Grid layout state that ApplicationState saves and restores. It holds the chosen grid type,
 * GridType6 until set, and a channel map from int keys to channel Guids for each grid type. The
 * constructor seeds an empty map for every default grid type.
 */
using System;
using System.Collections.Generic;
using System.Windows.Controls;

namespace CameraView.Grids
{
    public class GridConfig
    {
        private GridTypes _gridType = GridTypes.GridType6;
        public GridTypes GridType {
            get
            {
                return _gridType;
            }
            set
            {
                _gridType = value;
            }
        }

        /// <summary>
        /// ApplicationState.LoadGridType also adds any entries that a stored config lacks.
        /// </summary>
        public Dictionary<GridTypes, Dictionary<int, Guid>> GridsChannels = new Dictionary<GridTypes, Dictionary<int, Guid>>();

        public GridConfig()
        {

            foreach (GridTypes key in GridTypesHelper.GridTypesAllowedByDefault)
            {
                GridsChannels.Add(key, new Dictionary<int, Guid>());
            }
        }
    }
}
