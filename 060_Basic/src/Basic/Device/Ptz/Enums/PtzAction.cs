/*
 * PTZ camera commands, numbered implicitly from Move = 0; inserting or reordering members shifts
 * every later value.
 */
namespace Basic.Device.Ptz.Enums
{
    /// <summary>
    /// Представляет Ptz действия над камерой
    /// </summary>
    public enum PtzAction
    {
        Move,
        MoveLeft,
        MoveRight,
        MoveUp,
        MoveDown,
        MoveLeftUp,
        MoveLeftDown,
        MoveRightUp,
        MoveRightDown,
        ZoomIn,
        ZoomOut,
        FocusFar,
        FocusNear,
        StopAllCommands,
        AutoFocus,
        CallPreset,
        MoveTo,
        AreaZoom,
        StopMove,
        StopZoom,
        StopFocus
    }
}
