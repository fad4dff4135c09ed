 /*
  * Scans an image held as interleaved three-byte pixels and, for each pixel, grows a square around
  * it one radius at a time until the square's mean colour differs from the pixel by more than 20.
  * It reports the radius just before that step. Parameters a, b, c and g are the buffer, width,
  * height and row stride in bytes. Per-channel summed-area tables give each square's mean in
  * constant time, and scaleMeans keeps those means per radius, with the raw pixels at radius 0.
  * The result is sorted by CompareDescending, which puts the larger Scale first, then the larger
  * X, then the larger Y. CompareAscending orders the same keys the other way.
  */
 using System; using System.Collections.Generic; using System.Linq; public static class ChangeDetector { public static int CompareDescending(Detection2 a, Detection2 b) { if (a.Scale > b.Scale) { return -1; } if (a.Scale < b.Scale) { return 1; } if (a.X > b.X){return -1;}if (a.X < b.X){return 1;}if (a.Y > b.Y){return -1;}if (a.Y < b.Y){return 1;}return 0;} public static int CompareAscending(Detection2 a, Detection2 b) {if (a.Scale < b.Scale){return -1;}if (a.Scale > b.Scale){return 1;}if (a.X < b.X){return -1;}if (a.X > b.X){return 1;}if (a.Y < b.Y){return -1;}if (a.Y > b.Y){return 1;}return 0;} public static List<Detection2> FindChanges(byte[] a, int b, int c, int g) {List<Detection2> changes = new List<Detection2>(); double[, ] sumTable1 = new double[b, c];
double[, ] sumTable2 = new double[b, c];
double[, ] sumTable3 = new double[b, c];
// Builds summed-area tables for each of the three channels so any square's total costs four
// lookups; the pixel at (column, row) is read at offset g*row + 3*column, so g is the row stride in
// bytes.
sumTable1[0, 0] = a[0];
sumTable2[0, 0] = a[1];
sumTable3[0, 0] = a[2];
int column = 1;
while (column < b)
{
    // The first row only accumulates leftward, since no row lies above it.
    sumTable1[column, 0] = sumTable1[column - 1, 0] + a[column * 3];
    sumTable2[column, 0] = sumTable2[column - 1, 0] + a[column * 3 + 1];
    sumTable3[column, 0] = sumTable3[column - 1, 0] + a[column * 3 + 2];
    column++;
}

int row = 1;
while (row < c)
{
    // The first column uses the row's start offset g*row, because its column offset is zero.
    sumTable1[0, row] = sumTable1[0, row - 1] + a[g * row];
    sumTable2[0, row] = sumTable2[0, row - 1] + a[g * row + 1];
    sumTable3[0, row] = sumTable3[0, row - 1] + a[g * row + 2];
    row++;
}

column = 1;
while (column < b)
{
    row = 1;
    while (row < c)
    {
        // Inclusion-exclusion makes each entry the sum of every pixel at or above and left of it.
        // For a 2x2 block of tens: [0,0]=10, [1,0]=[0,1]=20, [1,1]=20+20-10+10=40.
        sumTable1[column, row] = sumTable1[column, row - 1] + sumTable1[column - 1, row] - sumTable1[column - 1, row - 1] + a[g * row + 3 * column];
        sumTable2[column, row] = sumTable2[column, row - 1] + sumTable2[column - 1, row] - sumTable2[column - 1, row - 1] + a[g * row + 3 * column + 1];
        sumTable3[column, row] = sumTable3[column, row - 1] + sumTable3[column - 1, row] - sumTable3[column - 1, row - 1] + a[g * row + 3 * column + 2];
        row++;
    }

    column++;
}

// This is the largest radius whose square of side 2r+1 still fits both dimensions. For example,
// b=10 and c=7 give min(4,3)=3.
int maxRadius = Math.Min((b - 1) / 2, (c - 1) / 2);
double[][, ] scaleMeans1 = new double[maxRadius + 1][, ];
double[][, ] scaleMeans2 = new double[maxRadius + 1][, ];
double[][, ] scaleMeans3 = new double[maxRadius + 1][, ];
scaleMeans1[0] = new double[b, c];
scaleMeans2[0] = new double[b, c];
scaleMeans3[0] = new double[b, c];
column = 0;
while (column < b)
{
    row = 0;
    while (row < c)
    {
        scaleMeans1[0][column, row] = a[g * row + 3 * column];
        scaleMeans2[0][column, row] = a[g * row + 3 * column + 1];
        scaleMeans3[0][column, row] = a[g * row + 3 * column + 2];
        row++;
    }

    column++;
}

int radius = 1;
while (radius <= maxRadius)
{
    scaleMeans1[radius] = new double[b, c];
    scaleMeans2[radius] = new double[b, c];
    scaleMeans3[radius] = new double[b, c];
    column = radius + 1;
    // Only centres at least radius+1 from each edge get a mean, because the lookups use column-radius-1 and
    // row-radius-1; border cells stay zero at this scale.
    while (column < b - radius)
    {
        row = radius + 1;
        while (row < c - radius)
        {
            // Subtracting the entries at column-radius-1 and row-radius-1 leaves the sum of the
            // square itself. Dividing by (2r+1) squared turns it into a mean, so radius 1 averages
            // 9 pixels.
            scaleMeans1[radius][column, row] = (sumTable1[column + radius, row + radius] - sumTable1[column - radius - 1, row + radius] - sumTable1[column + radius, row - radius - 1] + sumTable1[column - radius - 1, row - radius - 1]) / (2 * radius + 1) / (2 * radius + 1);
            scaleMeans2[radius][column, row] = (sumTable2[column + radius, row + radius] - sumTable2[column - radius - 1, row + radius] - sumTable2[column + radius, row - radius - 1] + sumTable2[column - radius - 1, row - radius - 1]) / (2 * radius + 1) / (2 * radius + 1);
            scaleMeans3[radius][column, row] = (sumTable3[column + radius, row + radius] - sumTable3[column - radius - 1, row + radius] - sumTable3[column + radius, row - radius - 1] + sumTable3[column - radius - 1, row - radius - 1]) / (2 * radius + 1) / (2 * radius + 1);
            row++;
        }

        column++;
    }

    radius++;
}

column = 0;
while (column < b)
{
    row = 0;
    while (row < c)
    {
        // Radii are tried from smallest upward, and the first one that leaves the interior or
        // differs in colour ends the search for this pixel.
        for (int scale = 1; scale <= maxRadius; scale++)
        {
            // This is the same interior test used when filling the means, so zero border cells are
            // never compared.
            if (column < scale + 1 || column >= b - scale || row < scale + 1 || row >= c - scale) { break; }
            // Casting to byte truncates the mean, so 12.9 becomes 12.
            byte mean1 = (byte)scaleMeans1[scale][column, row];
            byte mean2 = (byte)scaleMeans2[scale][column, row];
            byte mean3 = (byte)scaleMeans3[scale][column, row];
            byte pixel1 = (byte)scaleMeans1[0][column, row];
            byte pixel2 = (byte)scaleMeans2[0][column, row];
            byte pixel3 = (byte)scaleMeans3[0][column, row];
            if (ColorMath.Distance(mean1, mean2, mean3, pixel1, pixel2, pixel3) > 20)
            {
                Detection2 detection = new Detection2();
                // The stored colour and Scale come from the previous radius, the last one still
                // close to the pixel. At radius 1 that is the raw pixel.
                detection.Channel1 = (byte)scaleMeans1[scale - 1][column, row];
                detection.Channel2 = (byte)scaleMeans2[scale - 1][column, row];
                detection.Channel3 = (byte)scaleMeans3[scale - 1][column, row];
                detection.X = column;
                detection.Y = row;
                detection.Scale = scale - 1;
                // If even the 3x3 square differs, the pixel yields no detection. A pixel that
                // never crosses the threshold yields none either.
                if (scale <= 1)
                {
                    break;
                }

                changes.Add(detection);
                break;
            }
        }

        row++;
    }

    column++;
}

changes.Sort(CompareDescending);
return changes; }}
