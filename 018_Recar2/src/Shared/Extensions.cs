/*
 * Small helpers. Mb turns a byte count into mebibytes by dividing by 1024 twice, so 1048576 gives
 * 1.0. ToShortString renders a decision as its plate plus a time to hundredths.
 */
using System;
using Recar2.Core;
using Recar2.Algorithms;

namespace Recar2.Shared
{
  internal static class Extensions
  {
    public static Double Mb(this Int64 bytes)
    {
      return ((bytes / 1024d) / 1024d);
    }

    public static String ToShortString(this Decision decision)
    {
      Dalledor.Verify.Argument.IsNotNull(decision, "decision");
      return string.Format("{0} [{1:HH:mm:ss.ff}]", decision.Plate, decision.TimeStamp);
    }
  }
}
