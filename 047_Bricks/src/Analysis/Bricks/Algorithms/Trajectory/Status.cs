/*
 * Enumerates five states, Unknown through Finish, with default values 0 to 4.
 */
namespace Analysis.Bricks.Algorithms.Trajectory
{
    public enum Status
    {
        Unknown,
        Begin,
        Middle,
        Broken,
        Finish
    }
}
