namespace Gardalor.GUI
{
    /// <summary>
    /// Behaviour that a host attaches to a <see cref="MenuAction"/>.
    /// </summary>
    public interface IMenuActionBehavior
    {
    }
}
