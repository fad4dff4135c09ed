/*
 * Base for visualisers: subclasses receive channel events through ProcessEvent and reset
 * themselves through Clear. Initialize stores the toolset, the drawing panel and the controls
 * container for subclasses to use, and its Id argument is not stored. Release drops those
 * references and the menu callback, so they are null afterwards.
 */
using System.Windows;
using System.Windows.Controls;

using Gardalor.RealTimeFrameProviding;

namespace Gardalor.GUI;

public abstract class RTVisualiser
{
    protected IDrawingPanel drawingPanel;
    protected Panel controlsContrainer;
    protected IPluginToolSet pluginToolset;
    public RegisterChannelMenuItemHandler RegisterChannelMenuItem;

    public abstract void ProcessEvent(Guid channelId, RawChannelEvent chEv, bool isAlarm);

    public abstract void Clear();

    public virtual void Initialize(Guid Id, IPluginToolSet pluginToolset, IDrawingPanel drawingPanel, Panel controlsContrainer)
    {
        this.pluginToolset = pluginToolset;
        this.drawingPanel = drawingPanel;
        this.controlsContrainer = controlsContrainer;
    }

    public virtual void Release()
    {
        this.drawingPanel = null;
        this.controlsContrainer = null;
        this.pluginToolset = null;
        this.RegisterChannelMenuItem = null;
    }
}
