using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Gardalor.GUI.InputControllers;
using Gardalor.InputControllers;
using InputControllers.Microdigital.PelcoD;
using Xunit;

namespace Backend.Tests.Plugins15
{
    /// <summary>
    /// The Pelco-D keyboard controller of 035 on the serial line of the keyboard's stand-in
    /// (stubs/PelcoDKeyboard): frames typed on the keyboard come out as axis changes and keys.
    /// </summary>
    public class PelcoDKeyboardTests
    {
        private sealed class Keyboard : IDisposable
        {
            private readonly Process _process;
            public readonly string Port;

            public Keyboard()
            {
                var path = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "pelcod-keyboard");
                _process = Process.Start(new ProcessStartInfo(path, "1")
                {
                    UseShellExecute = false,
                    RedirectStandardInput = true,
                    RedirectStandardOutput = true
                });
                Port = _process.StandardOutput.ReadLine();
            }

            public void Type(string line)
            {
                _process.StandardInput.WriteLine(line);
                _process.StandardInput.Flush();
                Assert.Equal("sent", _process.StandardOutput.ReadLine());
            }

            public void Dispose()
            {
                _process.StandardInput.Close();
                _process.WaitForExit(3000);
            }
        }

        private static PelcoDController Start(Keyboard keyboard, TestPluginHost host)
        {
            new MicrodigitalInputControllersPlugin().Initialize(host);
            var port = new ComPortConfig();
            port.Initialize(keyboard.Port, 2400);
            var controller = new PelcoDController(Guid.NewGuid(), port);
            controller.StartListen();
            return controller;
        }

        [Fact]
        public void KeyboardFramesBecomeAxisChangesAndKeys()
        {
            var host = new TestPluginHost();
            var axes = new List<Dictionary<InputControllerAxis, double>>();
            var keys = new List<int>();
            using (var keyboard = new Keyboard())
            using (var controller = Start(keyboard, host))
            {
                Assert.Equal("ControllerDeviceFinder", host.Of("InputControllerService").Single().Name);
                controller.AxisStateChanged += (s, e) => { lock (axes) axes.Add(e.AxisValueMap); };
                controller.ButtonDown += (s, e) => { lock (keys) keys.Add(e.Code); };

                keyboard.Type("left 63");
                Waiting.For(() => axes.Count == 1);
                Assert.Equal(-1.0, axes[0][InputControllerAxis.X], 3);
                Assert.Single(axes[0]);

                // The same frame again changes nothing; a release stops the moving axis alone.
                keyboard.Type("left 63");
                keyboard.Type("stop");
                Waiting.For(() => axes.Count == 2);
                Assert.Equal(0.0, axes[1][InputControllerAxis.X]);
                Assert.Single(axes[1]);

                keyboard.Type("camera 5");
                Waiting.For(() => keys.Count == 1);
                Assert.Equal(5, keys[0]);
                Assert.Equal(5, controller.CameraIndex);
            }
        }

        /// <summary>A plug-in's service that finds one keyboard.</summary>
        private sealed class OneKeyboardService : IInputControllerService
        {
            public static readonly PelcoDController Found = new PelcoDController(Guid.NewGuid(), new ComPortConfig());

            public Task<IEnumerable<IInputController>> FindDevicesAsync(bool isRunningOnMainMonitor = true)
            {
                return Task.FromResult<IEnumerable<IInputController>>(new[] { Found });
            }
        }

        [Fact]
        public void TheClientMakesTheControllersThatTheRegisteredServicesFind()
        {
            var host = new TestPluginHost();
            new MicrodigitalInputControllersPlugin().Initialize(host);
            // The finder's search of the keyboards' serial ports (WMI) finds none here.
            var services = host.Of("InputControllerService").Concat(new[] { typeof(OneKeyboardService) });
            Assert.Same(OneKeyboardService.Found, Assert.Single(InputControllerFactory.FindServicesControllers(services).Result));
        }

        [Fact]
        public void FocusNearWinsOverFocusFarAndABadSyncByteIsDropped()
        {
            var host = new TestPluginHost();
            var axes = new List<Dictionary<InputControllerAxis, double>>();
            using (var keyboard = new Keyboard())
            using (var controller = Start(keyboard, host))
            {
                controller.AxisStateChanged += (s, e) => { lock (axes) axes.Add(e.AxisValueMap); };
                keyboard.Type("raw FE 01 00 04 3F 00 44");
                keyboard.Type("raw FF 01 01 A0 00 00 A2");
                Waiting.For(() => axes.Count == 1);
                Assert.True(axes[0][InputControllerAxis.RX] < 0);
                Assert.True(axes[0][InputControllerAxis.Z] > 0);
                Assert.False(axes[0].ContainsKey(InputControllerAxis.X));
                Waiting.For(() => host.Logs.Lines.Any(l => l.Contains("FE")));
            }
        }
    }
}
