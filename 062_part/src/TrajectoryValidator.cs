 using System; using System.Collections.Generic; using System.Drawing; using System.Linq; using Gardalor.Archiving.InteractiveSearch; public static class TrajectoryValidator {private const int InterpolationPoints = 3;
const float CoarseHorizontalTolerance = 0.25f;
const float CoarseVerticalTolerance = 0.14f;
const float FineHorizontalTolerance = 0.125f;
const float FineVerticalTolerance = 0.07f;
const float HorizontalDriftPerMs = 0.00125f;
const float VerticalDriftPerMs = 0.0006f;public static bool TryEstimateMatch(TrackedObservation a, List<TrackedObservation> b, bool c, out double g)
{TrackedObservation h = b.Last();
g = 0.0;
RectangleF i = h.Bounds;
RectangleF p = a.Bounds;
// pred is the span covered by the last up to three observations; num4 scales the drift allowance by
// the gap's share of gap plus history, e.g. a 200 ms gap over a 400 ms history scales by 1/3.
InterpolateBounds(b, a.Timestamp, out var c2, out var pred);
float num3 = (float)(a.Timestamp - h.Timestamp).TotalMilliseconds;
float num4 = num3 / (num3 + pred);
// Gaps over ten seconds never continue a track.
if ((double)num3 > 10000.0)
{
return false;
}

// The allowed drift grows linearly with the gap: 100 ms widens the box by 0.125 horizontally and
// 0.06 vertically.
float num5 = HorizontalDriftPerMs * num3;
float num6 = VerticalDriftPerMs * num3;
float num7 = c2.Left + num5 * num4;
float num8 = c2.Right + num5 * num4;
float num9 = c2.Top + num6 * num4;
float num10 = c2.Bottom + num6 * num4;
float num11 = c2.Left - num5 * num4;
float num12 = c2.Right - num5 * num4;
float num13 = c2.Top - num6 * num4;
float num14 = c2.Bottom - num6 * num4;
RectangleF rectangleF = new RectangleF(num11, num13, num12 - num11, num14 - num13);
RectangleF rectangleF2 = new RectangleF(num7, num9, num8 - num7, num10 - num9);
if (!IsWithinBounds(rectangleF, rectangleF2, p, CoarseHorizontalTolerance, CoarseVerticalTolerance))
{
return false;
}

int num15 = 0;
int num16 = 0;
double num17 = 0.0;
DescriptorIndex obj = a.Index as DescriptorIndex;
for (int num18 = 0; num18 < b.Count; num18++)
{
DescriptorIndex descriptorIndex = b[num18].Index as DescriptorIndex;
if (descriptorIndex != null && obj != null && descriptorIndex.Descriptor != null && obj.Descriptor != null)
{
double num19 = CompareDescriptors(descriptorIndex, obj);
num17 += num19;
if (num19 < ThresholdDefaults.MatchThreshold)
{
num15++;
}

// Only observations with a descriptor count in the divisor; with none the score is zero.
num16++;
}
}

num17 = num16 > 0 ? num17 / (double)num16 : double.PositiveInfinity;
// Logistic on the mean descriptor score, centred at 0.15 with slope 50; a mean of 0.05 gives about
// 0.993 and accepts without the fine check.
double num20 = (g = 1.0 / (1.0 + Math.Exp(50.0 * (num17 - 0.15))));
if (num20 > 0.99)
{
return true;
}

if (!IsWithinBounds(rectangleF, rectangleF2, p, FineHorizontalTolerance, FineVerticalTolerance))
{
return false;
}

return SizeRatioPenalty(i, p) < ThresholdDefaults.MatchThreshold;
}private static bool IsBetween(double a, double b, double c, double g)
{return g >= a - c && g <= b + c;
}public static void InterpolateBounds(List<TrackedObservation> a, DateTime b, out RectangleF c, out float g)
{float num = 0f;
float num2 = 0f;
float num3 = 0f;
float num4 = 0f;
// Lagrange interpolation over the last at most three timestamps, extrapolated to time b; duplicate
// timestamps divide by zero.
int num5 = Math.Max(0, a.Count - 3);
g = (float)(a.Last().Timestamp - a[num5].Timestamp).TotalMilliseconds;
DateTime[] array = new DateTime[a.Count];
for (int num6 = a.Count - 1; num6 >= num5; num6--)
{
array[num6] = a[num6].Timestamp;
}

for (int num7 = a.Count - 1; num7 >= num5; num7--)
{
DateTime dateTime = array[num7];
float num8 = 1f;
for (int num9 = a.Count - 1; num9 >= num5; num9--)
{
if (num7 != num9)
{
DateTime dateTime2 = array[num9];
num8 *= (float)((b - dateTime2).TotalMilliseconds / (dateTime - dateTime2).TotalMilliseconds);
}
}

RectangleF bounds = a[num7].Bounds;
num += num8 * bounds.Left;
num2 += num8 * bounds.Top;
num3 += num8 * bounds.Right;
num4 += num8 * bounds.Bottom;
}

c = new RectangleF(num, num2, num3 - num, num4 - num2);
}private static bool IsWithinBounds(RectangleF a, RectangleF b, RectangleF c, float g, float h)
{return IsBetween(a.Left, b.Left, g, c.Left) && IsBetween(a.Right, b.Right, g, c.Right) && IsBetween(a.Top, b.Top, h, c.Top) && IsBetween(a.Bottom, b.Bottom, h, c.Bottom);
}private static float SizeRatioPenalty(RectangleF a, RectangleF b)
{float c = (float)ThresholdDefaults.MatchThreshold;
float val = Math.Min(a.Width, b.Width);
float val2 = Math.Min(a.Height, b.Height);
// Degenerate boxes return the threshold value itself, which fails the strict less-than test in the
// caller.
if (val < 0.001f || val2 < 0.001f)
{return c;
}

float val3 = Math.Max(a.Width, b.Width);
float val4 = Math.Max(a.Height, b.Height);
// Areas within a factor of two pass with zero penalty.
if ((double)(val3 * val4 / (val * val2)) < 2.0)
{return 0f;
}

return c;
}private static double CompareDescriptors(SearchableIndex a, SearchableIndex b)
{IndexatorSearchParams indexatorSearchParams = new IndexatorSearchParams(b, 0.75);
indexatorSearchParams.StrongSearch = true;
double num = 0.0;
a.Search(indexatorSearchParams, ref num);
return num;
}}
