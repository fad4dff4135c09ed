/// <summary>
/// Fixed hex color strings for the theme; BorderGray and Background repeat the LightGray and White
/// values.
/// </summary>
public static class ThemeColors
{
    public static string Accent { get { return "#0094d1"; } }
    public static string LightGray { get { return "#ebebeb"; } }
    public static string White { get { return "#ffffff"; } }

    public static string BorderGray { get { return "#ebebeb"; } }
    public static string Background { get { return "#ffffff"; } }
}
