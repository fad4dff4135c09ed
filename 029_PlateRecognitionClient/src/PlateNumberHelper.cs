/*
 * Text helpers for licence plate strings: stripping spaces, inserting spaces between letter and
 * digit groups according to a plate format, and a regular-expression test for characters outside
 * 0-9.
 */
using System.Linq;
using System.Text.RegularExpressions;

namespace PlateRecognition.Client {
  internal static class PlateNumberHelper {
    /// <summary>
    /// Drops only the space character; other whitespace such as tabs is kept.
    /// </summary>
    public static string RemoveSpaces(string plateText) =>
      plateText.ToCharArray()
      .Where(charPlate => charPlate != ' ')
      .Aggregate(string.Empty, (current, charPlate) => current +
                                                 charPlate);

    /// <summary>
    /// Example: format "A|xxx|AA" unifies to "a000aa", and plate "a123bc" has the same length. The
    /// plate is upper-cased and gets a space wherever the format switches between digit and
    /// non-digit, giving "A 123 BC". An empty format or a length mismatch returns the plate
    /// unchanged and not upper-cased.
    /// </summary>
    public static string GetFormattedPlateString(string plateText, string plateTextFormat) {
      if (string.IsNullOrEmpty(plateTextFormat))
        return plateText;
      plateTextFormat = UnifyPlateTextFormat(plateTextFormat);
      if (plateText.Length != plateTextFormat.Length)
        return plateText;
      plateText = plateText.ToUpper();
      var formatted = string.Empty;
      bool? lastValue = null;
      for (int i = 0; i < plateText.Length; i++) {
        char c = plateText[i];
        // Grouping follows the format's characters, not the plate's, so a letter in a digit slot
        // is still grouped with the digits.
        bool isNumberFormatLetter = char.IsNumber(plateTextFormat[i]);
        if (lastValue != null)
          if (lastValue != isNumberFormatLetter)
            formatted += " ";
        lastValue = isNumberFormatLetter;
        formatted += c;
      }
      return formatted;
    }

    public static bool IsTextNumeric(string str) {
      var reg = new Regex("[^0-9]");
      return reg.IsMatch(str);
    }

    private static string UnifyPlateTextFormat(string plateTextFormat) {
      // Formats containing '|' are lower-cased, stripped of '|', and have each 'x' turned into the
      // digit 0. Other formats keep only the part after the last '_', or the whole string when
      // there is no '_'.
      if (plateTextFormat.Contains("|")) {
        plateTextFormat = plateTextFormat.ToLower();
        plateTextFormat = plateTextFormat.Replace("|", string.Empty);
        plateTextFormat = plateTextFormat.Replace("x", "0");
      } else {
        int startIndex = plateTextFormat.LastIndexOf('_') + 1;
        if (startIndex < 0)
          return plateTextFormat;
        plateTextFormat = plateTextFormat.Substring(startIndex);
      }
      return plateTextFormat;
    }
  }
}
