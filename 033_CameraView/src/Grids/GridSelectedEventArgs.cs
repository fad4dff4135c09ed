/*
 * Declares the handler signature raised when a grid is selected, with sender and arguments.
 */
using System;
using System.Windows;

namespace CameraView.Grids
{      
    public delegate void GridSelectedEventHandler(Object sender, GridSelectedEventAgrs args);
}
