/*
 * Small WPF control subclasses that add no behaviour beyond carrying an identifier or model
 * reference (channel, plan, plan element, link, security object, camera or owning user control).
 * Event handlers can read these properties from the sender to find the model item behind a clicked
 * or selected element. CameraContentControl is the only one with logic: it draws a camera icon as
 * its content.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.Windows.Shapes;
using Gardalor;
using Gardalor.Config;
using Brushes = System.Windows.Media.Brushes;

namespace Configurator.Plans
{
    class CameraContentControl : ContentControl
    {
        public Guid ChannelId { get; set; }
        public int PlanElementId { get; set; }
                
        /// <summary>
        /// Picks one of two packed image resources by isPtz, with PTZ cameras getting the rotating
        /// icon. It then paints that image onto a Rectangle that becomes the control's only
        /// content.
        /// </summary>
        public CameraContentControl(bool isPtz) : base()
        {
            var imageBrush = new ImageBrush
                              {
                                  ImageSource = (isPtz)
                                               ? new BitmapImage(new Uri("pack://application:,,,/Plans/Images/camera_rot_plan_2d.png"))
                                               : new BitmapImage(new Uri("pack://application:,,,/Plans/Images/camera_plan_2d.png"))
                              };
            // The rectangle is excluded from hit testing, so mouse input is not taken by the icon
            // itself.
            var contentRect = new Rectangle {Fill = imageBrush, IsHitTestVisible = false};
            Content = contentRect;
        }
    }

#pragma warning disable 612,618
    class CameraContextMenuItem : MenuItem
    {
        public Guid ChannelId { get; set; }
    }
    class ShowCameraFieldOfViewContextMenuItem : MenuItem
    {
        public PlansCamera Camera { get; set; }
    }
#pragma warning restore 612,618

    /// <summary>
    /// Элемент схемы, который показывает выход на другую схему.
    /// </summary>
    public class CoordLinkControl : ContentControl
    {
        public Int32 LinkId { get; set; }
    }
    /// <summary>
    /// Carries the same kind of link id as CoordLinkControl, so a menu opened for a link element
    /// can be tied back to that link.
    /// </summary>
    class CoordLinkContextMenu : ContextMenu
    {
        public Int32 LinkId { get; set; }
    }
    /// <summary>
    /// A menu item and a stack panel both carry a target plan id, so a choice in a link's menu can
    /// say which plan to go to.
    /// </summary>
    class CoordLinkMenuItem : MenuItem
    {
        public Guid PlanId { get; set; }
    }
    class CoordLinkContextMenuStackPanel : StackPanel
    {
        public Guid PlanId { get; set; }
    }

#pragma warning disable 612,618
    class ChannelPopup : Popup
    {
        public Guid ChannelId { get; set; }
    }
#pragma warning restore 612,618

    class InputOutputControl : ContentControl
    {
        public PlansUserControl PlansUserControl { get; set; }
    }

    public class ChannelTreeViewItem : TreeViewItem
    {
        public Guid ChannelId { get; set; }
    }
    public class ChannelTreeView : TreeView
    {
        public Guid SecObjectId { get; set; }        
    }

    public class SecObjectTreeViewItem : TreeViewItem
    {
        public SecObject SecObject { get; set; }
    }

    public class PlanTreeViewItem : TreeViewItem
    {
        public Guid PlanId { get; set; }
    }

    public class PlanContextMenu : ContextMenu
    {
        public Guid PlanId { get; set; }
    }
}
