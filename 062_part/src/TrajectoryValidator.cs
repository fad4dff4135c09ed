 /*
  * Decides whether a candidate observation continues a tracked object's history. It extrapolates
  * the last up to three boxes to the candidate's time and widens the prediction by a drift that
  * grows with the time gap. Candidates outside that range plus the coarse tolerance are rejected.
  * Descriptor scores against the history then become a logistic probability, returned through g. A
  * probability above 0.99 accepts the candidate; otherwise it must also pass the fine tolerance
  * and a size check.
  */
 using System; using System.Collections.Generic; using System.Drawing; using System.Linq; using Gardalor.Archiving.InteractiveSearch; public static class TrajectoryValidator {private const int InterpolationPoints = 3;
/// <summary>
/// These margins are added to the drift range on each edge. The coarse ones are exactly twice the
/// fine ones.
/// </summary>
const float CoarseHorizontalTolerance = 0.25f;
const float CoarseVerticalTolerance = 0.14f;
const float FineHorizontalTolerance = 0.125f;
const float FineVerticalTolerance = 0.07f;
const float HorizontalDriftPerMs = 0.00125f;
const float VerticalDriftPerMs = 0.0006f;public static bool TryEstimateMatch(TrackedObservation a, List<TrackedObservation> b, bool c, out double g)
{TrackedObservation lastObservation = b.Last();
// g stays 0 whenever the candidate is rejected before scoring.
g = 0.0;
RectangleF lastBounds = lastObservation.Bounds;
RectangleF candidateBounds = a.Bounds;
// historySpan is the span covered by the last up to three observations; gapShare scales the drift allowance by
// the gap's share of gap plus history, e.g. a 200 ms gap over a 400 ms history scales by 1/3.
InterpolateBounds(b, a.Timestamp, out var predicted, out var historySpan);
float gapMs = (float)(a.Timestamp - lastObservation.Timestamp).TotalMilliseconds;
float gapShare = gapMs / (gapMs + historySpan);
if ((double)gapMs > 10000.0)
{
return false;
}

float horizontalDrift = HorizontalDriftPerMs * gapMs;
float verticalDrift = VerticalDriftPerMs * gapMs;
float maxLeft = predicted.Left + horizontalDrift * gapShare;
float maxRight = predicted.Right + horizontalDrift * gapShare;
float maxTop = predicted.Top + verticalDrift * gapShare;
float maxBottom = predicted.Bottom + verticalDrift * gapShare;
float minLeft = predicted.Left - horizontalDrift * gapShare;
float minRight = predicted.Right - horizontalDrift * gapShare;
float minTop = predicted.Top - verticalDrift * gapShare;
float minBottom = predicted.Bottom - verticalDrift * gapShare;
// Every predicted edge is shifted by minus the drift here and plus the drift in maxBox. Each
// candidate edge must fall between the matching pair.
RectangleF minBox = new RectangleF(minLeft, minTop, minRight - minLeft, minBottom - minTop);
RectangleF maxBox = new RectangleF(maxLeft, maxTop, maxRight - maxLeft, maxBottom - maxTop);
if (!IsWithinBounds(minBox, maxBox, candidateBounds, CoarseHorizontalTolerance, CoarseVerticalTolerance))
{
return false;
}

int matchCount = 0;
int comparedCount = 0;
double meanScore = 0.0;
DescriptorIndex candidateIndex = a.Index as DescriptorIndex;
for (int i = 0; i < b.Count; i++)
{
DescriptorIndex descriptorIndex = b[i].Index as DescriptorIndex;
if (descriptorIndex != null && candidateIndex != null && descriptorIndex.Descriptor != null && candidateIndex.Descriptor != null)
{
double score = CompareDescriptors(descriptorIndex, candidateIndex);
meanScore += score;
if (score < ThresholdDefaults.MatchThreshold)
{
matchCount++;
}

// Only observations with a descriptor count in the divisor; with none the score is zero.
comparedCount++;
}
}

// With no comparable descriptors the mean becomes infinity, so the logistic below gives exactly 0.
meanScore = comparedCount > 0 ? meanScore / (double)comparedCount : double.PositiveInfinity;
// The logistic is 0.5 at a mean score of 0.15 and steep around it. It exceeds 0.99 only for a mean
// below about 0.058; for example, 0.05 gives 0.9933.
double matchProbability = (g = 1.0 / (1.0 + Math.Exp(50.0 * (meanScore - 0.15))));
if (matchProbability > 0.99)
{
return true;
}

if (!IsWithinBounds(minBox, maxBox, candidateBounds, FineHorizontalTolerance, FineVerticalTolerance))
{
return false;
}

// The penalty is either 0 or MatchThreshold, and the threshold never passes a strict < against
// itself, so only a bounds ratio below 2 can accept.
return SizeRatioPenalty(lastBounds, candidateBounds) < ThresholdDefaults.MatchThreshold;
}private static bool IsBetween(double low, double high, double tolerance, double value)
{return value >= low - tolerance && value <= high + tolerance;
}public static void InterpolateBounds(List<TrackedObservation> a, DateTime b, out RectangleF c, out float g)
{float left = 0f;
float top = 0f;
float right = 0f;
float bottom = 0f;
int first = Math.Max(0, a.Count - 3);
// g is the span from the oldest observation used to the newest; it is 0 with a single observation.
g = (float)(a.Last().Timestamp - a[first].Timestamp).TotalMilliseconds;
DateTime[] timestamps = new DateTime[a.Count];
for (int i = a.Count - 1; i >= first; i--)
{
timestamps[i] = a[i].Timestamp;
}

for (int i = a.Count - 1; i >= first; i--)
{
DateTime timestamp = timestamps[i];
float weight = 1f;
for (int j = a.Count - 1; j >= first; j--)
{
if (i != j)
{
DateTime otherTimestamp = timestamps[j];
// This Lagrange basis weight is the product of (t - tj)/(ti - tj) over the other points. At 0 and
// 100 ms, a target of 200 ms gives weights -1 and 2, so left edges 0.1 and 0.2 extrapolate to 0.3.
// Equal timestamps make a divisor zero.
weight *= (float)((b - otherTimestamp).TotalMilliseconds / (timestamp - otherTimestamp).TotalMilliseconds);
}
}

RectangleF bounds = a[i].Bounds;
left += weight * bounds.Left;
top += weight * bounds.Top;
right += weight * bounds.Right;
bottom += weight * bounds.Bottom;
}

c = new RectangleF(left, top, right - left, bottom - top);
}private static bool IsWithinBounds(RectangleF low, RectangleF high, RectangleF bounds, float horizontalTolerance, float verticalTolerance)
{return IsBetween(low.Left, high.Left, horizontalTolerance, bounds.Left) && IsBetween(low.Right, high.Right, horizontalTolerance, bounds.Right) && IsBetween(low.Top, high.Top, verticalTolerance, bounds.Top) && IsBetween(low.Bottom, high.Bottom, verticalTolerance, bounds.Bottom);
}private static float SizeRatioPenalty(RectangleF first, RectangleF second)
{float threshold = (float)ThresholdDefaults.MatchThreshold;
float minWidth = Math.Min(first.Width, second.Width);
float minHeight = Math.Min(first.Height, second.Height);
// A box narrower or shorter than 0.001 always receives the full penalty.
if (minWidth < 0.001f || minHeight < 0.001f)
{return threshold;
}

float maxWidth = Math.Max(first.Width, second.Width);
float maxHeight = Math.Max(first.Height, second.Height);
// This compares the larger width times the larger height against the two minima, not the true
// areas. So 10x20 against 20x10 gives 400/100=4 and is penalised, even though the areas are equal.
if ((double)(maxWidth * maxHeight / (minWidth * minHeight)) < 2.0)
{return 0f;
}

return threshold;
}private static double CompareDescriptors(SearchableIndex searched, SearchableIndex query)
{IndexatorSearchParams indexatorSearchParams = new IndexatorSearchParams(query, 0.75);
indexatorSearchParams.StrongSearch = true;
double score = 0.0;
// Search writes its score through ref. Lower scores count as closer, since the caller treats
// scores below MatchThreshold as matches.
searched.Search(indexatorSearchParams, ref score);
return score;
}}
