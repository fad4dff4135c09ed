/*
 * Holds one channel's mutable settings and callbacks: identifiers, handlers for pictures, info and
 * sound frames, query parameters, size and full-screen flag, description, and requested frame
 * rate. Each instance draws its own InfoQueryId when created, and Fps starts at 4.
 */
using System;
using System.Windows.Controls;
using System.Windows.Browser;
using System.Windows;
using System.Windows.Resources;
using System.Runtime.Serialization.Json;
using System.Windows.Controls.Primitives;


namespace SolveTro
{
    public class CallevelGorizontChannel
    {
        public Guid ChannelId;
        public Guid QueryId;
        public SetPictureHandler SetPicture;
        public SetInfoHandler SetInfo;
        public SetSoundFrameHandler SetSoundFrame;
        public DataQueryChannelParams Queryparams;
        public int Width;
        public int Height;
        public bool FullScreen;
        public ChannelDescription Description = new ChannelDescription();
        public Guid InfoQueryId = Guid.NewGuid();
        public int Fps = 4;
        public bool RequestSound;
    }
}
