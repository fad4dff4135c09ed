/// <summary>
/// Options of the heat-map pictures' archive (the report hands them to each picture generator, the plans' provider
/// none); no layer reads a member of them yet.
/// </summary>
public class HeatMapOptions
{
}
