namespace Analysis.Bricks.Algorithms
{
    /// <summary>
    /// Maps points from space DS to space VS. The * operator is shorthand for Transform.
    /// </summary>
    public abstract class SpaceTransform<DS, VS>
    {
        /// <summary>
        /// Преобразовывает точку из пространства DS в проостранство VS.
        /// </summary>
        public abstract VS Transform(DS p);

        /// <summary>
        /// Преобразовывает точку из пространства DS в проостранство VS.
        /// </summary>
        public static VS operator *(SpaceTransform<DS, VS> t, DS p)
        {
            return t.Transform(p);
        }         
    }

    /// <summary>
    /// A transform whose source and target spaces are the same.
    /// </summary>
    public abstract class UnitaryTransform<S> : SpaceTransform<S, S>
    {
    }
}
