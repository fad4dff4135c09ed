/*
 * Fixed group numbers to pass as a MenuAction's groupIndex; Other equals its default itemIndex.
 */
namespace Gardalor.GUI
{
    public static class MenuActionGroups
    {
        public const int ChannelsGroup = 1;
        public const int OptionsGroup = 2;
        public const int PluginGroup = 3;
        public const int Other = int.MaxValue - 1;
    }
}
