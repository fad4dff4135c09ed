using System.Linq;
using System.Windows;
using Configurator.TabCameras.CommonConfigLogic;
using Configurator.TabCameras.TabMotionDetection;
using Gardalor.Config;
using Xunit;

namespace Backend.Tests.Configurator005cam2
{
    /// <summary>
    /// The motion detector's zones editor of a camera: zones are added and painted on the camera's own list, one zone
    /// always stays, and Cancel puts back the zones as they were when the editor opened.
    /// </summary>
    public class MotionZonesEditorTests
    {
        [Fact]
        public void ZonesEdited_AreTheCamerasUntilCancelPutsThemBack()
        {
            var first = new MDZoneDef { Name = "first", MinObjWidth = 0.1f, MinObjHeight = 0.1f };
            var channel = new SecChannel();
            channel.AddZone(first);
            var editor = new MdZoneEditorVm(new ChannelMotionDetectionSettings(channel), null, "zones");
            Assert.False(editor.ZoneList.Single().IsDeleteActionEnabled);

            editor.AddNewZoneCommand.Execute(null);
            Assert.Equal(2, channel.Zones.Count());
            Assert.Equal(1, editor.SelectedIndex);
            Assert.All(editor.ZoneList, zone => Assert.True(zone.IsDeleteActionEnabled));

            // The first zone: its cells painted out and its smallest object changed.
            editor.SelectedIndex = 0;
            editor.SetCurrentZone(first);
            editor.CurrentZone.Map[0, 0] = 0;
            editor.NotifyZoneChanged();
            editor.OnObjectSizeChanged(new Size(0.3, 0.2));
            Assert.Equal(0, channel.Zones.First().Map[0, 0]);
            Assert.Equal(0.3f, channel.Zones.First().MinObjWidth);
            Assert.Equal(new Rect(0.35, 0.4, 0.3, 0.2), editor.GetInitialRectForSelectRegion(), new RectComparer());

            // Deleting down to one zone: the last one cannot be deleted.
            editor.ZoneList[1].DeleteCommand.Execute(null);
            Assert.Single(channel.Zones);
            Assert.False(editor.ZoneList.Single().IsDeleteActionEnabled);

            editor.ProcessCancel();
            var restored = channel.Zones.Single();
            Assert.Equal("first", restored.Name);
            Assert.Equal(1, restored.Map[0, 0]);
            Assert.Equal(0.1f, restored.MinObjWidth);
        }

        private class RectComparer : System.Collections.Generic.IEqualityComparer<Rect>
        {
            public bool Equals(Rect a, Rect b) => System.Math.Abs(a.X - b.X) < 1e-6 && System.Math.Abs(a.Y - b.Y) < 1e-6 && System.Math.Abs(a.Width - b.Width) < 1e-6 && System.Math.Abs(a.Height - b.Height) < 1e-6;
            public int GetHashCode(Rect r) => 0;
        }
    }
}
