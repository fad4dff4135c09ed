namespace GUISDK.Controls
{
    /// <summary>The program's choice of the blue style of its windows (the configurator's): a blue top border.</summary>
    public class BlueStyleSingleton
    {
        public static BlueStyleSingleton Instance { get; } = new BlueStyleSingleton();

        /// <summary>The styled windows get a blue top border when they are shown.</summary>
        public bool UseBlueHeader { get; set; }
    }
}
