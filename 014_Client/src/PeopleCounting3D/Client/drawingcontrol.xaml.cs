/*
 * Hosts RtViewer and forwards a recording id to it for playback.
 */
using System;
using System.CodeDom.Compiler;
using System.Windows;
using System.Windows.Controls;
using GUISDK;

namespace PeopleCounting3D.Client
{
    internal sealed partial class DrawingControl : UserControl
    {
        public DrawingControl()
        {
            InitializeComponent();
        }

        public void PlayRecording(Guid id) => RtViewer.Play(id);
    }
}
