/*
 * Declares internal contracts that map an ImageBuffer to a ChannelMap and list the rectangles for
 * a ChannelMap.
 */
using System.Collections.Generic;
using System.Windows;
using Gardalor;
using Rectangle = System.Windows.Int32Rect;

internal interface IRegionMapper
{
	ChannelMap MapRegion( ImageBuffer point );
}

internal interface IRectangleSource
{
	List<Rectangle> GetRectangles( ChannelMap curP );
}
