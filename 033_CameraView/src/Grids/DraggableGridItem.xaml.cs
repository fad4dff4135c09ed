/*
 * Hosts a child control, usually a ChannelContainer, inside a WPF user control that the user can
 * drag with the left mouse button. A single left click while CanDrag is true starts a drag: it
 * captures the mouse on the sender grid and raises the z-order. The first mouse move shrinks the
 * item by its row and column span, halves its opacity and raises StartDragging. Later moves
 * translate the item. Releasing the button or losing capture resets all of this and raises Moved.
 * Outside code sets Corner1, Corner2 and Center, which are used for hit testing and the drag
 * offset.
 */
using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using CameraView.MelneDor;

namespace CameraView.Grids
{
    public partial class DraggableGridItem : UserControl, INotifyPropertyChanged
    {
        #region StartDragging event

        public event EventHandler StartDragging;

        #endregion

        /// <summary>
        /// _dragging turns true as soon as the button is pressed; _scaled records whether the
        /// first-move shrink step has already run during this drag.
        /// </summary>
        private bool _canDrag;
        private bool _dragging;
        private bool _scaled;

        /// <summary>
        /// Box border point coordinates
        /// </summary>
        public Point Corner1, Corner2;
        public Point Center;

        public DraggableGridItem()
        {
            InitializeComponent();
        }

        public void AddChild(UserControl uc)
        {
            LayoutRoot.Children.Add(uc);
            var cc = uc as ChannelContainer;
            if (cc == null)
            {
                return;
            }
            // Only ChannelContainer children update CanDrag; any other child leaves it unchanged.
            CanDrag = cc.Description != null;
            // Subscribing keeps CanDrag in step with later Description changes, not just the value
            // at insertion.
            cc.PropertyChanged += cc_PropertyChanged;
        }

        private void cc_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            var cc = sender as ChannelContainer;
            if (cc == null)
            {
                return;
            }

            if (e.PropertyName == "Description")
            {
                CanDrag = (cc.Description != null);
            }
        }

        public UIElementCollection GetChildren()
        {
            return LayoutRoot.Children;
        }

        public bool CanDrag
        {
            get { return _canDrag; }
            set
            {
                _canDrag = value;
                OnPropertyChanged("CanDrag");
            }
        }

        public bool Dragging
        {
            get { return _dragging; }
            set
            {
                _dragging = value;
                OnPropertyChanged("Dragging");
            }
        }

        #region Moved event

        /// <summary>
        ///     fires when dragging is finished
        /// </summary>
        public event EventHandler Moved;

        #endregion

        private void UserControl_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            StopDragging(sender);
        }

        private void StopDragging(object sender)
        {
            // Capture is released only for a Grid sender, matching how it was taken on button
            // down.
            if (sender is Grid)
            {
                ((Grid)sender).ReleaseMouseCapture();
            }
            // Dragging reads _dragging, so a press and release with no movement still raises Moved
            // and runs this reset.
            if (Dragging)
            {
                Dragging = false;
                // Moved fires before the transforms are cleared, so handlers still see the
                // translated and scaled item.
                if (Moved != null)
                {
                    Moved(this, new System.EventArgs());
                }
                LocalTranslateTransform.X = 0;
                LocalTranslateTransform.Y = 0;
                LocalScaleTransform.ScaleX = 1;
                LocalScaleTransform.ScaleY = 1;
                Opacity = 1;
                _scaled = false;
                Canvas.SetZIndex(this, 0);
            }
        }

        private void UserControl_MouseMove(object sender, MouseEventArgs e)
        {
            if (_dragging)
            {
                MoveUserControl(e);
            }
        }

        private void UserControl_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // Double clicks never start a drag.
            if (e.ClickCount == 1 && CanDrag)
            {
                // The field is set directly here, so PropertyChanged for Dragging is first raised
                // on the first mouse move.
                _dragging = true;
                if (sender is Grid)
                {
                    ((Grid)sender).CaptureMouse();
                }
                Canvas.SetZIndex(this, 1000);
            }
        }

        /// <summary>
        /// Вызывается при перетаскивании элемента
        /// </summary>
        /// <param name="e"></param>
        private void MoveUserControl(MouseEventArgs e)
        {
            // The first move only prepares the drag; translation starts on the following move.
            if (!_scaled)
            {
                Dragging = true;
                _scaled = true;

                UIElementCollection userControlChildren = GetChildren();
                // _scaled is already true at this point, so later moves still translate the item
                // even when these returns skip the scaling and StartDragging.
                if (userControlChildren.Count == 0)
                {
                    return;
                }
                var cc = userControlChildren[0] as ChannelContainer;
                if (cc == null)
                {
                    return;
                }
                cc.Selected = false;

                // An item spanning 2 columns and 3 rows gets ScaleX 0.5 and ScaleY about 0.333.
                LocalScaleTransform.ScaleX = 1.0 / (Grid.GetColumnSpan(this) * 1.0);
                LocalScaleTransform.ScaleY = 1.0 / (Grid.GetRowSpan(this) * 1.0);
                Opacity = 0.5;

                if (StartDragging != null)
                {
                    StartDragging(this, new System.EventArgs());
                }
            }
            else
            {
                // Each move adds the pointer position minus the Center-to-Corner1 offset. With
                // Corner1 (0,0), Center (100,50), a translate of 0 and the pointer at (120,60),
                // the new translate is (20,10).
                var curPos = e.GetPosition(MainGrid);
                var newXTranslate = LocalTranslateTransform.X + curPos.X - (Center.X - Corner1.X);
                var newYTranslate = LocalTranslateTransform.Y + curPos.Y - (Center.Y - Corner1.Y);
                LocalTranslateTransform.X = newXTranslate;
                LocalTranslateTransform.Y = newYTranslate;
            }
        }

        /// <summary>
        /// Both edges are inclusive, and Corner1 must be the top-left corner; if the corners are
        /// swapped, the result is always false.
        /// </summary>
        public bool ContainsPoint(Point point)
        {
            if (Corner1.X <= point.X && point.X <= Corner2.X)
            {
                if (Corner1.Y <= point.Y && point.Y <= Corner2.Y)
                {
                    return true;
                }
                return false;
            }
            return false;
        }

        /// <summary>
        /// Losing capture any other way ends the drag just as a button release does.
        /// </summary>
        private void ChannelContainer_OnLostMouseCapture(object sender, MouseEventArgs e)
        {
            StopDragging(sender);
        }

        #region PropertyChanged event

        public event PropertyChangedEventHandler PropertyChanged;

        #endregion

        protected virtual void OnPropertyChanged(string propertyName)
        {
            // Copying the delegate means the null check and the call use the same handler list.
            PropertyChangedEventHandler handler = PropertyChanged;
            if (handler != null)
            {
                handler(this, new PropertyChangedEventArgs(propertyName));
            }
        }
    }
}
