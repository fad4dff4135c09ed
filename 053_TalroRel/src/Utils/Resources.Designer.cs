namespace TalroRel.Utils
{
    /// <summary>The gateway's resources (Resources.resx).</summary>
    internal class Resources
    {
        private static System.Resources.ResourceManager resourceMan;

        internal static System.Resources.ResourceManager ResourceManager
        {
            get
            {
                if (resourceMan == null)
                    resourceMan = new System.Resources.ResourceManager("TalroRel.Utils.Resources", typeof(Resources).Assembly);
                return resourceMan;
            }
        }

        /// <summary>Name of the mutex that keeps one gateway running on the machine.</summary>
        internal static string TalroRelMutex
        {
            get { return ResourceManager.GetString("TalroRelMutex"); }
        }
    }
}
