/*
 * Declares a thumbnail service that callers must dispose, since it extends IDisposable. It offers
 * lookups by Guid, a Guid-to-bool state map and a way to queue requests.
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

public interface IThumbnailService : IDisposable
{
	Bitmap GetThumbnail(
		Guid p0
	);

	/// <summary>
	/// The ref overload lets an implementation write back to the caller's Guid variable.
	/// </summary>
	Bitmap GetThumbnail(
		ref Guid p0
	);

	Bitmap GetPreview(
		Guid p0
	);

	Dictionary<Guid, bool> GetThumbnailStates();

	void Enqueue(
		ThumbnailRequest p0
	);
}
