/*
 * Serializable descriptions of a country recognition module and its templates, plus a helper that
 * picks which country code to report.
 */
using System.Collections.Generic;

namespace AutoVPRSPlugin
{
  [System.Serializable]
  public class CalvaraAutoTemplate
  {
    public int TemplateNumber { get; set; }
    public byte[] TemplateImage { get; set; }
  }

  [System.Serializable]
  public class CalvaraCountry
  {
    public string CountryHeadName { get; set; }
    /// <summary>
    /// A plain field with no initializer, so a new instance holds 0 here, not -1.
    /// </summary>
    public int CountryHeadNumber;
    public string CountryName { get; set; }
    public int CountryNumber { get; set; }
    public string FullPath { get; set; }
    public int FeatureId { get; set; }
    public string DllName { get; set; }
    public List<CalvaraAutoTemplate> Templates { get; set; }
  }

  public static class CalvaraCountryExtension
  {
    /// <summary>
    /// Head number 643 with country number 5 gives 643; head number -1 gives 5. A null argument
    /// throws NullReferenceException.
    /// </summary>
    public static int GetIsoCode(this CalvaraCountry calvaraCountry)
    {
      return calvaraCountry.CountryHeadNumber != -1 ? calvaraCountry.CountryHeadNumber : calvaraCountry.CountryNumber;
    }
  }
}
