/*
 * Two index-operation modes; MoveTo, being first, is the default value.
 */
namespace Configurator.TabProfiles.Profiles
{
    enum SwapIndicesMode
    {
        MoveTo,
        Swap
    }
}
