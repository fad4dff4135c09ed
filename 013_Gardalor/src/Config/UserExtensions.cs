using System.Linq;

namespace Gardalor.Config
{
    public static class UserExtensions
    {
        /// <summary>The characters that a user or group name may not hold (those that account names refuse).</summary>
        private static readonly char[] ExceptionalSymbols = { '"', '/', '\\', '[', ']', ':', ';', '|', '=', ',', '+', '*', '?', '<', '>' };

        /// <summary>True when the name holds a character that a user or group name may not hold.</summary>
        public static bool CheckNameForExceptionalSymbols(string name)
        {
            return name != null && name.Any(c => ExceptionalSymbols.Contains(c));
        }
    }
}
