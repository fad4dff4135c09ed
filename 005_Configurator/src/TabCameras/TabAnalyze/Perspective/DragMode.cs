/*
 * Drag kinds: none, move, or resize one edge; the default is None.
 */
namespace Configurator.TabCameras.TabAnalyze.Perspective
{
	internal enum DragMode
	{
		None,
		Move,
		ResizeTop,
		ResizeBottom,
		ResizeLeft,
		ResizeRight
	}
}
