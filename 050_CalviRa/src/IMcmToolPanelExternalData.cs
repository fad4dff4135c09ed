/*
 * Declares the data a tool panel needs from its host. This covers the root object tree, setting
 * and querying available and displayed channels, adding and removing MCM files, and an event
 * raised when the configuration changes.
 */
using System;
using System.Collections.Generic;
using Gardalor;
using Gardalor.GUI;

namespace CalviRa
{
	internal interface IMcmToolPanelExternalData : IToolPanelMouseController, IGridTypesController, IInitializableExternalData, IPanelLogoExternalData
	{
		event Action ConfigChanged;

		ISecObjectDescription RootSecObjectDescription { get; }

		void SetChannels(IEnumerable<Guid> availableChannels, bool isAutoGridSelectEnabled, bool reinit);

		IEnumerable<Guid> GetDisplayedChannels();

		IEnumerable<Guid> AllChannels { get; }

		void RemoveMcmFile(string fileName);

		void AddMcmFile();

	}
}
