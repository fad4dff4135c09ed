/*
 * Supplies fixed product identity values, one constant per method, so each call gives the same
 * edition, version string, protocol string and revision number.
 */
using Gardalor;

public class ProductInfo : IService, IProductInfo
{
  [System.Runtime.CompilerServices.SpecialName]
  public string EditionName() => "Ultra";

  [System.Runtime.CompilerServices.SpecialName]
  public string VersionNumber() => "1.5.163";

  [System.Runtime.CompilerServices.SpecialName]
  public string ProtocolVersion() => "2.1";

  [System.Runtime.CompilerServices.SpecialName]
  public int ConfigRevision() => 4;
}
