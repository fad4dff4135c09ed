/*
 * String and car-group helper extensions for plate matching.
 */
using System.Collections.Generic;
using System.Linq;
using PlateRecognition.Common;

internal static class PlateUtils
{
    public static bool AnyGroupMatches(this IEnumerable<CarGroup> first, IEnumerable<CarGroup> second)
    {
        // Groups match by Id only; an empty sequence on either side gives false.
        return first.Any(carGroup => second.Any(group => group.Id == carGroup.Id));
    }

    public static bool ContainsIgnoreCase(this string src, string what)
    {
        return src.ToLower().Contains(what.ToLower());
    }

    public static string RemoveSpaces(this string plate)
    {
        // Only the space character is dropped; for example, "AB 12 C" becomes "AB12C".
        return plate.ToCharArray()
                    .Where(charPlate => charPlate != ' ')
                    .Aggregate("", (current, charPlate) => current + charPlate);
    }
}
