/*
 * Checks and cleans strings meant as file names, either against a whitelist of letters, digits,
 * '_', '-', '.' and space, or against the platform's invalid file name characters.
 */
using System.IO;
using System.Linq;

public static class FileNameHelper
{
    public static bool HasInvalidCharacters(string value)
    {
        foreach (var item in value)
        {
            var validCharLetterOrDigit = char.IsLetter(item) || char.IsDigit(item);
            var validSpecCharCapation = "_-. ".Contains(item.ToString());

            if (!validCharLetterOrDigit && !validSpecCharCapation)
            {
                // Returns on the first character outside the whitelist, so "a/b" reports true at
                // '/'.
                return true;
            }
        }

        return false;
    }
    
    public static string RemoveInvalidFileNameChars(string name)
    {
        var invalidChars = Path.GetInvalidFileNameChars();
        var result = string.Empty;
        for (var i = 0; i < name.Length; i++)
        {
            if (!invalidChars.Contains(name[i]))
            {
                result += name[i];
            }
        }

        return result;
    }

    public static bool IsValidFileName(string name)
    {
        return !string.IsNullOrEmpty(name) && name.IndexOfAny(Path.GetInvalidFileNameChars()) < 0;
    }
}
