/*
 * Implements IThumbnailService by holding one ThumbnailProvider, built in the constructor from the
 * archive-events and plugin-config readers, and forwarding each interface call to it with the same
 * arguments and result. The facade owns the provider: disposing the facade disposes it, so callers
 * manage its lifetime through IThumbnailService alone.
 */
using System;
using Gardalor;
using Gardalor.Common.Windows;
using Gardalor.Gui.Windows;
using Gardalor.Gui.Widgets;
using Gardalor.Gui.Dialogs;
using Gardalor.Gui.Windows.Archiving;
using Gardalor.Gui.Windows.Settings;
using Gardalor.Localization.LocalizationDomains;
using Gardalor.Localization.Windows.Settings;
using Gardalor.Objects;
using Gardalor.Analysis;
using Gardalor.Archiving;
using Bricks = Gardalor.Analysis.Bricks;
using System.Drawing;
using System.Collections.Generic;
using System.Xml.Serialization;
using HeatMaps.Logic;

public class ThumbnailProviderFacade : IThumbnailService
{
	private readonly ThumbnailProvider _provider;

	public ThumbnailProviderFacade(
		Gardalor.Archiving.IArchiveEventsReader o,
		Gardalor.IPluginsConfigReader s
	)
	{
		_provider = new ThumbnailProvider(o, s);
	}

	public void Dispose()
	{
		_provider.Dispose();
	}

	public Bitmap GetThumbnail(Guid o)
	{
		return _provider.GetThumbnail(o);
	}

	public Bitmap GetThumbnail(ref Guid o)
	{
		// Passing o by ref carries any Guid the provider writes straight back to the caller.
		return _provider.GetThumbnail(ref o);
	}

	public Bitmap GetPreview(Guid o)
	{
		return _provider.GetPreview(o);
	}

	public Dictionary<Guid, bool> GetThumbnailStates()
	{
		return _provider.GetThumbnailStates();
	}

	public void Enqueue(ThumbnailRequest o)
	{
		_provider.Enqueue(o);
	}
}
