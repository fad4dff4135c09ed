/*
 * Shortens an object or channel name for a header, using the root object name when the name is
 * null. A name of 60 or more characters becomes its first 57 characters plus "...", so the result
 * never exceeds 60.
 */
using Gardalor;
using Localization.Strings.Configurator;

namespace Configurator.Common
{
    internal static class ChannelAndObjectNameFitter
    {
        private const int SymbolsDefaultMaxCount = 60;
        
        public static string TrimObjectNameForHeader(ISecObjectOrChanelDescription secObjectDescription)
        {
            var objectName = secObjectDescription.Name ?? ChannelsGroupEditor.RootObjectName;
            if (objectName.Length < SymbolsDefaultMaxCount)
            {
                return objectName;
            }

            return objectName.Substring(0, 57) + "...";
        }
    }
}
