 using System; using System.Collections.Generic; using System.Linq; public static class ChangeDetector { public static int CompareDescending(Detection2 a, Detection2 b) { if (a.Scale > b.Scale) { return -1; } if (a.Scale < b.Scale) { return 1; } if (a.X > b.X){return -1;}if (a.X < b.X){return 1;}if (a.Y > b.Y){return -1;}if (a.Y < b.Y){return 1;}return 0;} public static int CompareAscending(Detection2 a, Detection2 b) {if (a.Scale < b.Scale){return -1;}if (a.Scale > b.Scale){return 1;}if (a.X < b.X){return -1;}if (a.X > b.X){return 1;}if (a.Y < b.Y){return -1;}if (a.Y > b.Y){return 1;}return 0;} public static List<Detection2> FindChanges(byte[] a, int b, int c, int g) {List<Detection2> h = new List<Detection2>(); double[, ] i = new double[b, c];
double[, ] p = new double[b, c];
double[, ] r = new double[b, c];
// Builds summed-area tables for each of the three channels so any square's total costs four
// lookups; the pixel at column t, row w is read at offset g*w + 3*t, so g is the row stride in
// bytes.
i[0, 0] = a[0];
p[0, 0] = a[1];
r[0, 0] = a[2];
int t = 1;
while (t < b)
{
    i[t, 0] = i[t - 1, 0] + a[t * 3];
    p[t, 0] = p[t - 1, 0] + a[t * 3 + 1];
    r[t, 0] = r[t - 1, 0] + a[t * 3 + 2];
    t++;
}

int w = 1;
while (w < c)
{
    i[0, w] = i[0, w - 1] + a[g * w];
    p[0, w] = p[0, w - 1] + a[g * w + 1];
    r[0, w] = r[0, w - 1] + a[g * w + 2];
    w++;
}

t = 1;
while (t < b)
{
    w = 1;
    while (w < c)
    {
        // Inclusion-exclusion: left plus above minus the shared diagonal, plus this pixel.
        i[t, w] = i[t, w - 1] + i[t - 1, w] - i[t - 1, w - 1] + a[g * w + 3 * t];
        p[t, w] = p[t, w - 1] + p[t - 1, w] - p[t - 1, w - 1] + a[g * w + 3 * t + 1];
        r[t, w] = r[t, w - 1] + r[t - 1, w] - r[t - 1, w - 1] + a[g * w + 3 * t + 2];
        w++;
    }

    t++;
}

// Largest radius whose (2*radius+1)-wide window still fits inside both dimensions; for b=7, c=11
// this gives 3.
int x = Math.Min((b - 1) / 2, (c - 1) / 2);
double[][, ] y = new double[x + 1][, ];
double[][, ] z = new double[x + 1][, ];
double[][, ] @as = new double[x + 1][, ];
y[0] = new double[b, c];
z[0] = new double[b, c];
@as[0] = new double[b, c];
t = 0;
while (t < b)
{
    w = 0;
    while (w < c)
    {
        y[0][t, w] = a[g * w + 3 * t];
        z[0][t, w] = a[g * w + 3 * t + 1];
        @as[0][t, w] = a[g * w + 3 * t + 2];
        w++;
    }

    t++;
}

int bc = 1;
while (bc <= x)
{
    y[bc] = new double[b, c];
    z[bc] = new double[b, c];
    @as[bc] = new double[b, c];
    t = bc + 1;
    // Only centres at least radius+1 from each edge get a mean, because the lookups use t-bc-1 and
    // w-bc-1; border cells stay zero at this scale.
    while (t < b - bc)
    {
        w = bc + 1;
        while (w < c - bc)
        {
            // Window mean: for radius 2 the square is 5x5, so the sum is divided by 25.
            y[bc][t, w] = (i[t + bc, w + bc] - i[t - bc - 1, w + bc] - i[t + bc, w - bc - 1] + i[t - bc - 1, w - bc - 1]) / (2 * bc + 1) / (2 * bc + 1);
            z[bc][t, w] = (p[t + bc, w + bc] - p[t - bc - 1, w + bc] - p[t + bc, w - bc - 1] + p[t - bc - 1, w - bc - 1]) / (2 * bc + 1) / (2 * bc + 1);
            @as[bc][t, w] = (r[t + bc, w + bc] - r[t - bc - 1, w + bc] - r[t + bc, w - bc - 1] + r[t - bc - 1, w - bc - 1]) / (2 * bc + 1) / (2 * bc + 1);
            w++;
        }

        t++;
    }

    bc++;
}

t = 0;
while (t < b)
{
    w = 0;
    while (w < c)
    {
        for (int by = 1; by <= x; by++)
        {
            if (t < by + 1 || t >= b - by || w < by + 1 || w >= c - by) { break; }
            byte fl = (byte)y[by][t, w];
            byte cl = (byte)z[by][t, w];
            byte @do = (byte)@as[by][t, w];
            byte fh = (byte)y[0][t, w];
            byte fi = (byte)z[0][t, w];
            byte fj = (byte)@as[0][t, w];
            // Scans from small to large radius and stops at the first scale whose mean differs
            // from the pixel by more than 20; the reported colour and scale are those of the
            // previous, still similar, scale.
            if (ColorMath.Distance(fl, cl, @do, fh, fi, fj) > 20)
            {
                Detection2 fk = new Detection2();
                fk.Channel1 = (byte)y[by - 1][t, w];
                fk.Channel2 = (byte)z[by - 1][t, w];
                fk.Channel3 = (byte)@as[by - 1][t, w];
                fk.X = t;
                fk.Y = w;
                fk.Scale = by - 1;
                // A difference already at radius 1 adds nothing, since scale 0 is the pixel
                // itself.
                if (by <= 1)
                {
                    break;
                }

                h.Add(fk);
                break;
            }
        }

        w++;
    }

    t++;
}

h.Sort(CompareDescending);
return h; }}
