namespace Gardalor.Config
{
    /// <summary>
    /// A user group's priority in controlling PTZ cameras: a level from 0 to 100 (a command of a higher level takes
    /// the camera from a lower one), or NotUse when the group's commands carry no priority.
    /// </summary>
    public enum PtzPriorityLevel
    {
        NotUse = -1
    }
}
