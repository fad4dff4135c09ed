/*
 * Routed event data carrying a source index, a target index and a swap mode; all three are fixed
 * at construction.
 */
using System.Windows;

namespace Configurator.TabProfiles.Profiles
{
	internal class SwapIndicesEventArgs : RoutedEventArgs
	{
		public SwapIndicesEventArgs(RoutedEvent routedEvent, int sourceIndex, int targetIndex, SwapIndicesMode indicesMode)
			: base(routedEvent)
		{
			SourceIndex = sourceIndex;
			TargetIndex = targetIndex;
			IndicesMode = indicesMode;
		}

		public int SourceIndex { get; }

		public int TargetIndex { get; }

		public SwapIndicesMode IndicesMode { get; }
	}
}
