/// <summary>
/// Holds level and flag defaults as static integer fields in two nested classes: minimum, default
/// and base level 1, maximum and threshold level 6, flag 1.
/// </summary>
class ConfigDefaults
{

    public class LevelDefaults
    {

        public LevelDefaults()
        {
        }
        public static int MinimumLevel = 1;
        public static int MaximumLevel = 6;
        public static int DefaultLevel = 1;
        public static int ThresholdLevel = 6;
        public static int BaseLevel = 1;
    }

    public class FlagDefaults
    {

        public FlagDefaults()
        {
        }
        public static int DefaultFlag = 1;
    }
}
