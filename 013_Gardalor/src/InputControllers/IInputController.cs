/*
 * Describes input controllers: a service finds them asynchronously, and each one reports its axes
 * as a flag mask and a default mapping of input combinations to actions, starts and stops
 * listening, and raises events for buttons, axes and point of view.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Gardalor.InputControllers.Actions;

namespace Gardalor.InputControllers
{
    [Serializable]
    public enum AxisValueSign
    {
        Positive = 0,
        Negative = 1
    }

    /// <summary>
    /// Axis flags combine by bits: a controller with X, Y and RZ reports 1 | 2 | 32 = 35 from
    /// GetAxesMask.
    /// </summary>
    [Flags]
    public enum InputControllerAxis
    {
        X = 1,
        Y = 2,
        Z = 4,
        RX = 8,
        RY = 16,
        RZ = 32
    }

    public enum PointOfView
    {
        Left = 0,
        Top = 1,
        Right = 2,
        Bottom = 3
    }

    public interface IInputController : IDisposable
    {
        Guid Id { get; }
        Guid ServiceId { get; }
        string Name { get; }

        InputControllerAxis GetAxesMask();
        List<KeyValuePair<HotInputCombination, ActionTypeBase>> GetDefaultConfiguration();

        void StartListen();
        void StopListen();

        event EventHandler<InputControllerButtonEventArg> ButtonDown;
        event EventHandler<InputControllerButtonEventArg> ButtonUp;
        event EventHandler<AxisStateChangedEventArg> AxisStateChanged;
        event EventHandler<PointOfViewEventArg> PointOfViewChanged;
    }

    public interface IInputControllerService
    {
        Task<IEnumerable<IInputController>> FindDevicesAsync(bool isRunningOnMainMonitor = true);
    }
}
