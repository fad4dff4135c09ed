/*
 * Button subclass that only adds two dependency properties, a path geometry and an attention flag,
 * for its template or styles to bind to; it has no behaviour of its own.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace Configurator.TabServers.OneServerInfo
{
    internal class ButtonWithImageAndAttentionState : Button
    {
	    /// <summary>
	    /// Defaults to null, so nothing is drawn until a geometry is assigned.
	    /// </summary>
	    public static readonly DependencyProperty PathImageProperty = DependencyProperty.Register(
	        "PathImage", typeof (PathGeometry), typeof (ButtonWithImageAndAttentionState),
	        new FrameworkPropertyMetadata(null));

	    /// <summary>
	    /// Defaults to false; templates can react when it is switched on.
	    /// </summary>
	    public static readonly DependencyProperty IsAttentionStateProperty = DependencyProperty.Register(
            "IsAttentionState", typeof(bool), typeof(ButtonWithImageAndAttentionState),
            new FrameworkPropertyMetadata(false));

		public PathGeometry PathImage
		{
			get { return (PathGeometry)GetValue(PathImageProperty); }
			set { SetValue(PathImageProperty, value); }
		}

	    public bool IsAttentionState
	    {
		    get { return (bool) GetValue(IsAttentionStateProperty); }
		    set { SetValue(IsAttentionStateProperty, value); }
	    }
	}
}
