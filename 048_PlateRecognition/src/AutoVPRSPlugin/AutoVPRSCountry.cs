/*
 * Holds one country recognition module: its feature id, its DLL file name and the template numbers
 * chosen for it. It can render these as a short label.
 */
using System;
using System.Collections.Generic;
using System.Text.RegularExpressions;

namespace AutoVPRSPlugin
{
  [Serializable]
  public class AutoVPRSCountry
  {
    public int FeatureId;
    public string DllName;
    public List<int> AutoTemplates = new List<int>();

    public string GetLoadedStr()
    {
      string dllNameShort = Regex.Replace(DllName, "^vpwi-", string.Empty);
      dllNameShort = Regex.Replace(dllNameShort, @"\.dll$", string.Empty);
      string templateStr = "";
      foreach (int templateNum in AutoTemplates)
      {
        if (!String.IsNullOrEmpty(templateStr))
          templateStr += ",";
        templateStr += templateNum.ToString();
      }
      // With DllName "vpwi-abc.dll" and templates 3 and 7, this returns "abc.[3,7]"; with no
      // templates it returns "abc.[]".
      return string.Format("{0}.[{1}]", dllNameShort, templateStr);
    }
  }
}
