/*
 * Splits text on semicolons, spaces and commas, dropping empty entries, e.g. "a; b,c" gives a, b,
 * c.
 */
using System;
using System.Linq;

namespace Configurator.TabPermissions.BotService.Validators
{
    internal class EmailSplitter : ITextSplitter
    {
        private readonly char[] _separatorList = { ';', ' ', ',' };
        
        public string[] SplitText(string text)
        {
            return text.Split(_separatorList, StringSplitOptions.RemoveEmptyEntries).Select(p => p.Trim()).ToArray();
        }
    }
}
