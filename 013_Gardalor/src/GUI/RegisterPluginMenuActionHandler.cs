/*
 * Delegate type for callbacks that receive a single MenuAction item.
 */
namespace Gardalor.GUI
{
    public delegate void RegisterPluginMenuActionHandler(MenuAction item);
}
