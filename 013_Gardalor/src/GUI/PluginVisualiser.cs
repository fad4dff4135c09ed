using System;
using System.Collections.Generic;
using System.Windows.Controls;
using System.Windows.Media;
using Gardalor.RealTimeFrameProviding;

namespace Gardalor.GUI
{
    /// <summary>
    /// A plug-in's overlay on a live or archive viewer. The client creates one per viewer with the
    /// id of the analyst plug-in it shows, calls Initialize with the viewer's set, hands it the
    /// channel's events and calls Release when the viewer goes.
    /// </summary>
    public abstract class PluginVisualiser
    {
        protected PluginVisualiser(Guid analystPluginId)
        {
            AnalystPluginId = analystPluginId;
        }

        public Guid AnalystPluginId { get; }

        /// <summary>Set by an archive viewer: the events come with the archive frame shown, not live.</summary>
        public bool ArchiveMode { get; set; }

        /// <summary>The channel that the viewer shows.</summary>
        protected Guid ChannelId { get; private set; }

        protected IPluginClientToolSet PluginClientToolset { get; private set; }

        protected IDrawingPanel DrawPanel { get; private set; }

        /// <summary>The viewer's panel for the visualizer's own controls.</summary>
        protected Canvas ControlsContrainer { get; private set; }

        /// <summary>The visual that the visualizer draws into, if it keeps one.</summary>
        public virtual DrawingVisual Visual
        {
            get { return null; }
        }

        /// <summary>The items that the visualizer put in the viewer's menu, for the viewer to show.</summary>
        public IReadOnlyList<MenuAction> MenuActions
        {
            get { return _menuActions; }
        }

        private readonly List<MenuAction> _menuActions = new List<MenuAction>();

        public virtual void Initialize(Guid channelId, IPluginClientToolSet pluginClientToolSet, IPluginVisualizerSet pluginVisualizerSet)
        {
            ChannelId = channelId;
            PluginClientToolset = pluginClientToolSet;
            DrawPanel = pluginVisualizerSet.DrawingPanel;
            ControlsContrainer = pluginVisualizerSet.ControlsContainer;
        }

        public abstract void ProcessEvent(Guid channelId, RawEvent chEv, bool isAlarm);

        /// <summary>Wipes what the visualizer drew.</summary>
        public abstract void Clear();

        /// <summary>The viewer turns the overlay on (when the user chose it to show by default).</summary>
        public void Activate()
        {
            ShowEvents();
        }

        /// <summary>Turns the overlay's showing on, as its own menu item does.</summary>
        protected virtual void ShowEvents()
        {
        }

        protected void RegisterPluginMenuAction(MenuAction menuAction)
        {
            _menuActions.Add(menuAction);
        }

        public virtual void Release()
        {
            DrawPanel = null;
            ControlsContrainer = null;
            PluginClientToolset = null;
            _menuActions.Clear();
        }
    }
}
