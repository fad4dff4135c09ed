/*
 * Serializable pair of a country number and its selected template numbers.
 */
using System.Collections.Generic;

namespace AutoVPRSPlugin
{
  [System.Serializable]
  public class CheckedCountries
  {
    public int CountryNumber;
    public List<int> AutoTemplates;
  }
}
