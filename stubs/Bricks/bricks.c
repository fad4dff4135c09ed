/*
 * Stand-in for the native computer-vision library "Bricks.Invokators64.dll" that 047_Bricks
 * P/Invokes (mapped by 047_Bricks.dll.config). It is not the original engine: each processor
 * does a plain version of its job on the records it is given (running averages, absolute
 * difference, histogram comparison, contour tracing, Hu-moment matching, rotated crops, flow
 * sampling, a gradient-energy people detector). The record layouts mirror the C# structs
 * (sequential, natural alignment = Pack 8).
 */
#include <math.h>
#include <stdint.h>
#include <stdlib.h>
#include <string.h>

/* ---- records shared with the managed side ---- */
typedef struct { int32_t value; } FrameIndex;
typedef struct { FrameIndex frame; float score; } ScoredIndex;
typedef struct { int32_t value; } CoreRef;       /* input header */
typedef struct { int32_t value; } HandleWrapper; /* result header */
typedef struct { float x, y; } FloatPoint;
typedef struct { FloatPoint gradient; FloatPoint offset; } GradientSample;
typedef struct { uint8_t *data; int32_t width, height, stride; uint64_t length; } PixelBuffer;
typedef struct { uint8_t *data; int32_t width, height; } RawBuffer;
typedef struct { FloatPoint *segment; int32_t index; float start, end; } EdgeSegment;
typedef struct { int32_t row, column; FloatPoint *points; } IndexedPoint;
typedef struct { int32_t row, column; float *values; } MatrixRecord;
typedef struct { EdgeSegment *pixels; FloatPoint origin; } PointerPoint;
typedef struct { double weight; GradientSample value; } WeightedValue;
typedef struct { int16_t x, y; } ShortPoint;

/* options */
typedef struct { ScoredIndex key; int32_t learning_frames; } BackgroundSettings;
typedef struct { ScoredIndex key; int32_t method; } MethodRecord;
typedef struct { ScoredIndex key; int32_t approximation, contour; } ApproximationSettings;
typedef struct { ScoredIndex key; int32_t method; } ShapeMatchParams;
typedef struct { ScoredIndex key; float score; } ScoredValue;
typedef struct { ScoredIndex key; } KeyOnly; /* IdentityHolder, CoreWrapper, OperationType, OpticalFlowLineInputData */
typedef struct { ScoredIndex key; float weight; } WeightedKey;
typedef struct { ScoredIndex key; int16_t score; } ShortScore;
typedef struct { ScoredIndex key; int32_t learning_frames; } FloatImageUpdaterOptions;
typedef struct { ScoredIndex key; double a, b, c; } TripleScore;

/* inputs */
typedef struct { CoreRef key; PixelBuffer body; } ImageInput; /* PairRecord, TypedPair, PairRef */
typedef struct { CoreRef key; PixelBuffer first, second; GradientSample pair; } MultiBufferRecord;
typedef struct { CoreRef key; RawBuffer descriptor; GradientSample pair; } ComplexRecord;
typedef struct { CoreRef key; EdgeSegment minimum, maximum; ShortPoint kind; double lower, upper; } DoubleRecord;
typedef struct { CoreRef key; EdgeSegment first, second; } TripleRecord;
typedef struct { CoreRef key; PixelBuffer body; int32_t start, end; } IntRange;
typedef struct { CoreRef key; PixelBuffer first, second; } TripleIndex;
typedef struct { int32_t handle; IndexedPoint *points; } BitmapRecord;
typedef struct { CoreRef origin; BitmapRecord min; FloatPoint max, extent; int32_t flags; } RegionRecord;
typedef struct { CoreRef inner; PixelBuffer body; ShortPoint tag, mode; double scale; } ExtendedRecord;
typedef struct { CoreRef header; MatrixRecord body; } DescriptorRecord;
typedef struct { int32_t count; GradientSample *items; } CountedPointer;
typedef struct { CoreRef key; PixelBuffer label; uint8_t flag; CountedPointer tag; } ContourRecord;

/* results */
typedef struct { HandleWrapper h; PixelBuffer *image; } ImageResult; /* HandlePointer, BufferHandle, ElementLink */
typedef struct { HandleWrapper h; double value; } ValueResult;      /* ValueRecord, TimestampedValue */
typedef struct { HandleWrapper h; EdgeSegment *node; } NodeLink;
typedef struct { HandleWrapper h; PointerPoint *ref; int32_t index; } IndexedRef;
typedef struct { HandleWrapper h; int32_t count; } CountedIdentity;
typedef struct { HandleWrapper h; RawBuffer *buffer; } BufferLink;
typedef struct { HandleWrapper h; float *values; int32_t count; } PointerRecord;
typedef struct { HandleWrapper h; MatrixRecord *reference; } ReferenceRecord;
typedef struct { HandleWrapper h; int32_t count; WeightedValue *owner; } CountedHandle2;

enum Kind { K_BACKGROUND, K_COLOR, K_CONTOUR, K_CONTOUR_RATE, K_CLUSTERER, K_INTERSECTION, K_MASK,
            K_DENOISE, K_ABS, K_OF_LINE, K_RECT, K_FLOAT_UPDATER, K_HUMAN };
enum State { PREPARING = 0, UPDATING = 1, READY = 2 };

typedef struct {
    int kind;
    unsigned char options[64];
    int frames;
    float *acc;
    size_t acc_len;
} Brick;

/* ---- result arena: every block of one result is freed by ReleaseResult ---- */
typedef struct Block { struct Block *next; } Block;
typedef struct { Block *blocks; double align; } Arena;

static void *arena_alloc(Arena *a, size_t size) {
    Block *b = calloc(1, sizeof(Block) + 16 + size);
    b->next = a->blocks;
    a->blocks = b;
    return (char *)b + 16;
}

static void *new_result(size_t size, Arena **arena) {
    Arena *a = calloc(1, sizeof(Arena) + size);
    *arena = a;
    return (char *)a + sizeof(Arena);
}

/* ---- image helpers ---- */
static int channels(const PixelBuffer *p) { return p->stride >= p->width * 3 ? 3 : 1; }

static int gray(const PixelBuffer *p, int x, int y) {
    const uint8_t *px = p->data + (size_t)y * p->stride + (size_t)x * channels(p);
    return channels(p) == 3 ? (px[0] + px[1] + px[2]) / 3 : px[0];
}

static PixelBuffer *new_image(Arena *a, int w, int h, int ch, uint64_t stamp) {
    PixelBuffer *img = arena_alloc(a, sizeof(PixelBuffer));
    img->width = w;
    img->height = h;
    img->stride = ((w * ch) + 3) & ~3;
    img->length = stamp;
    img->data = arena_alloc(a, (size_t)img->stride * (h > 0 ? h : 1));
    return img;
}

static void roi(const GradientSample *r, int w, int h, int *x0, int *y0, int *x1, int *y1) {
    if (r->offset.x <= 0 || r->offset.y <= 0) { *x0 = 0; *y0 = 0; *x1 = w; *y1 = h; return; }
    *x0 = (int)(r->gradient.x * w); *y0 = (int)(r->gradient.y * h);
    *x1 = (int)((r->gradient.x + r->offset.x) * w); *y1 = (int)((r->gradient.y + r->offset.y) * h);
    if (*x0 < 0) *x0 = 0;
    if (*y0 < 0) *y0 = 0;
    if (*x1 > w) *x1 = w;
    if (*y1 > h) *y1 = h;
}

/* ---- connected components and Moore-neighbour contour tracing ---- */
static const int DX[8] = { 1, 1, 0, -1, -1, -1, 0, 1 };
static const int DY[8] = { 0, 1, 1, 1, 0, -1, -1, -1 };

static int dir_of(int dx, int dy) {
    for (int d = 0; d < 8; d++) if (DX[d] == dx && DY[d] == dy) return d;
    return 4;
}

/* labels: 8-connected components of the non-zero cells of mask; returns their count */
static int label(const uint8_t *mask, int w, int h, int *labels) {
    int count = 0, *queue = malloc(sizeof(int) * (size_t)w * h);
    memset(labels, 0, sizeof(int) * (size_t)w * h);
    for (int i = 0; i < w * h; i++) {
        if (!mask[i] || labels[i]) continue;
        int head = 0, tail = 0;
        labels[i] = ++count;
        queue[tail++] = i;
        while (head < tail) {
            int c = queue[head++], cx = c % w, cy = c / w;
            for (int d = 0; d < 8; d++) {
                int nx = cx + DX[d], ny = cy + DY[d];
                if (nx < 0 || ny < 0 || nx >= w || ny >= h) continue;
                int n = ny * w + nx;
                if (mask[n] && !labels[n]) { labels[n] = count; queue[tail++] = n; }
            }
        }
    }
    free(queue);
    return count;
}

/* traces the outer boundary of component id; points are pixel coordinates */
static int trace(const int *labels, int w, int h, int id, FloatPoint *out, int max) {
    int start = -1;
    for (int i = 0; i < w * h; i++) if (labels[i] == id) { start = i; break; }
    if (start < 0) return 0;
    int sx = start % w, sy = start / w, px = sx, py = sy, back = 4, n = 0;
    do {
        if (n < max) { out[n].x = (float)px; out[n].y = (float)py; }
        n++;
        int found = -1;
        for (int k = 1; k <= 8; k++) {
            int d = (back + k) % 8, nx = px + DX[d], ny = py + DY[d];
            if (nx >= 0 && ny >= 0 && nx < w && ny < h && labels[ny * w + nx] == id) { found = d; break; }
        }
        if (found < 0) break;
        int pd = (found + 7) % 8, bx = px + DX[pd], by = py + DY[pd];
        px += DX[found];
        py += DY[found];
        back = dir_of(bx - px, by - py);
    } while (!(px == sx && py == sy) && n < max);
    return n < max ? n : max;
}

/* drops points that continue a straight horizontal, vertical or diagonal run */
static int simplify(FloatPoint *p, int n) {
    if (n < 3) return n;
    int m = 0;
    for (int i = 0; i < n; i++) {
        FloatPoint a = p[(i + n - 1) % n], b = p[i], c = p[(i + 1) % n];
        if ((b.x - a.x) != (c.x - b.x) || (b.y - a.y) != (c.y - b.y)) p[m++] = b;
    }
    return m;
}

static double perimeter(const FloatPoint *p, int n) {
    double s = 0;
    for (int i = 0; i < n; i++) s += hypot(p[(i + 1) % n].x - p[i].x, p[(i + 1) % n].y - p[i].y);
    return s;
}

static EdgeSegment *contour_of(Arena *a, const int *labels, int w, int h, int id, int simple, int area) {
    int max = 4 * (w + h) + 4 * area + 8;
    FloatPoint *pts = arena_alloc(a, sizeof(FloatPoint) * (size_t)max);
    int n = trace(labels, w, h, id, pts, max);
    if (simple) n = simplify(pts, n);
    EdgeSegment *e = arena_alloc(a, sizeof(EdgeSegment));
    e->segment = pts;
    e->index = n;
    e->start = (float)area;
    e->end = (float)perimeter(pts, n);
    return e;
}

/* ---- polygon helpers ---- */
static int on_segment(double x, double y, FloatPoint a, FloatPoint b) {
    double cross = (b.x - a.x) * (y - a.y) - (b.y - a.y) * (x - a.x);
    if (fabs(cross) > 1e-9) return 0;
    return x >= fmin(a.x, b.x) - 1e-9 && x <= fmax(a.x, b.x) + 1e-9 && y >= fmin(a.y, b.y) - 1e-9 && y <= fmax(a.y, b.y) + 1e-9;
}

/* point inside the polygon or on its boundary */
static int inside(double x, double y, const EdgeSegment *e) {
    int n = e->index, in = 0;
    if (n == 1) return x == e->segment[0].x && y == e->segment[0].y;
    for (int i = 0, j = n - 1; i < n; j = i++) {
        FloatPoint a = e->segment[i], b = e->segment[j];
        if (on_segment(x, y, a, b)) return 1;
        if ((a.y > y) != (b.y > y) && x < (b.x - a.x) * (y - a.y) / (b.y - a.y) + a.x) in = !in;
    }
    return in;
}

static void bounds(const EdgeSegment *e, int *x0, int *y0, int *x1, int *y1) {
    *x0 = *y0 = 1 << 30; *x1 = *y1 = -(1 << 30);
    for (int i = 0; i < e->index; i++) {
        int x = (int)floor(e->segment[i].x), y = (int)floor(e->segment[i].y);
        if (x < *x0) *x0 = x;
        if (y < *y0) *y0 = y;
        if ((int)ceil(e->segment[i].x) > *x1) *x1 = (int)ceil(e->segment[i].x);
        if ((int)ceil(e->segment[i].y) > *y1) *y1 = (int)ceil(e->segment[i].y);
    }
}

/* Hu invariants of the region the contour encloses (lattice points) */
static void hu(const EdgeSegment *e, double h[7]) {
    double m00 = 0, m10 = 0, m01 = 0;
    int x0, y0, x1, y1;
    memset(h, 0, sizeof(double) * 7);
    if (e->index < 1) return;
    bounds(e, &x0, &y0, &x1, &y1);
    for (int y = y0; y <= y1; y++)
        for (int x = x0; x <= x1; x++)
            if (inside(x, y, e)) { m00++; m10 += x; m01 += y; }
    if (m00 == 0) return;
    double cx = m10 / m00, cy = m01 / m00, mu[4][4] = { { 0 } };
    for (int y = y0; y <= y1; y++)
        for (int x = x0; x <= x1; x++)
            if (inside(x, y, e))
                for (int p = 0; p <= 3; p++)
                    for (int q = 0; p + q <= 3; q++) mu[p][q] += pow(x - cx, p) * pow(y - cy, q);
    double n[4][4];
    for (int p = 0; p <= 3; p++)
        for (int q = 0; p + q <= 3; q++) n[p][q] = mu[p][q] / pow(m00, 1 + (p + q) / 2.0);
    double n20 = n[2][0], n02 = n[0][2], n11 = n[1][1], n30 = n[3][0], n03 = n[0][3], n21 = n[2][1], n12 = n[1][2];
    double a = n30 + n12, b = n21 + n03;
    h[0] = n20 + n02;
    h[1] = (n20 - n02) * (n20 - n02) + 4 * n11 * n11;
    h[2] = (n30 - 3 * n12) * (n30 - 3 * n12) + (3 * n21 - n03) * (3 * n21 - n03);
    h[3] = a * a + b * b;
    h[4] = (n30 - 3 * n12) * a * (a * a - 3 * b * b) + (3 * n21 - n03) * b * (3 * a * a - b * b);
    h[5] = (n20 - n02) * (a * a - b * b) + 4 * n11 * a * b;
    h[6] = (3 * n21 - n03) * a * (a * a - 3 * b * b) - (n30 - 3 * n12) * b * (3 * a * a - b * b);
}

static double match_shapes(const EdgeSegment *s1, const EdgeSegment *s2, int method) {
    double h1[7], h2[7], r = 0;
    hu(s1, h1);
    hu(s2, h2);
    for (int i = 0; i < 7; i++) {
        if (fabs(h1[i]) < 1e-30 || fabs(h2[i]) < 1e-30) continue;
        double m1 = (h1[i] > 0 ? 1 : -1) * log10(fabs(h1[i])), m2 = (h2[i] > 0 ? 1 : -1) * log10(fabs(h2[i]));
        if (method == 1) r += fabs(1 / m1 - 1 / m2);
        else if (method == 2) r += fabs(m1 - m2);
        else r += fabs(m1 - m2) / fabs(m1);
    }
    return r;
}

/* ---- processors ---- */
static int create(void **handle, int kind, const void *options, size_t size) {
    Brick *b = calloc(1, sizeof(Brick));
    b->kind = kind;
    if (options) memcpy(b->options, options, size < sizeof(b->options) ? size : sizeof(b->options));
    *handle = b;
    return 0;
}

int CreateBackgroundModel(void **h, const BackgroundSettings *o) { return create(h, K_BACKGROUND, o, sizeof *o); }
int CreateColorCalculator(void **h, const MethodRecord *o) { return create(h, K_COLOR, o, sizeof *o); }
int CreateContourCalculator(void **h, const ApproximationSettings *o) { return create(h, K_CONTOUR, o, sizeof *o); }
int CreateContourRateCalculator(void **h, const ShapeMatchParams *o) { return create(h, K_CONTOUR_RATE, o, sizeof *o); }
int CreateContourClusterer(void **h, const ScoredValue *o) { return create(h, K_CLUSTERER, o, sizeof *o); }
int CreateContourIntersectionProcessor(void **h, const KeyOnly *o) { return create(h, K_INTERSECTION, o, sizeof *o); }
int CreateContourMaskProcessor(void **h, const WeightedKey *o) { return create(h, K_MASK, o, sizeof *o); }
int CreateFastNlMeansDenoisingFilter(void **h, const KeyOnly *o) { return create(h, K_DENOISE, o, sizeof *o); }
int CreateImageAbsSubtractor(void **h, const KeyOnly *o) { return create(h, K_ABS, o, sizeof *o); }
int CreateOpticalFlowLineProcessor(void **h, const KeyOnly *o) { return create(h, K_OF_LINE, o, sizeof *o); }
int CreateRectExtractor(void **h, const ShortScore *o) { return create(h, K_RECT, o, sizeof *o); }
int CreateFloatImageUpdater(void **h, const FloatImageUpdaterOptions *o) { return create(h, K_FLOAT_UPDATER, o, sizeof *o); }
int CreateHogSvmHumanClassifier(void **h, const TripleScore *o) { return create(h, K_HUMAN, o, sizeof *o); }

/* running average of n values with rate r; the first frame seeds it */
static void accumulate(Brick *b, const float *values, size_t n, float rate) {
    if (b->acc == NULL || b->acc_len != n) {
        free(b->acc);
        b->acc = malloc(sizeof(float) * (n ? n : 1));
        b->acc_len = n;
        memcpy(b->acc, values, sizeof(float) * n);
        b->frames = 0;
    } else {
        for (size_t i = 0; i < n; i++) b->acc[i] += rate * (values[i] - b->acc[i]);
    }
    b->frames++;
}

static void *background(Brick *b, const ImageInput *in, Arena *a, void *res) {
    const BackgroundSettings *o = (const BackgroundSettings *)b->options;
    const PixelBuffer *p = &in->body;
    size_t n = (size_t)p->stride * p->height;
    float *v = malloc(sizeof(float) * (n ? n : 1));
    for (size_t i = 0; i < n; i++) v[i] = p->data[i];
    accumulate(b, v, n, o->key.score > 0 ? o->key.score : 0.05f);
    free(v);
    PixelBuffer *img = arena_alloc(a, sizeof(PixelBuffer));
    *img = *p;
    img->data = arena_alloc(a, n ? n : 1);
    for (size_t i = 0; i < n; i++) img->data[i] = (uint8_t)lroundf(b->acc[i]);
    ((ImageResult *)res)->image = img;
    return res;
}

static void *float_updater(Brick *b, const DescriptorRecord *in, Arena *a, void *res) {
    const FloatImageUpdaterOptions *o = (const FloatImageUpdaterOptions *)b->options;
    size_t n = (size_t)in->body.row * in->body.column;
    accumulate(b, in->body.values, n, o->key.score > 0 ? o->key.score : 0.05f);
    MatrixRecord *m = arena_alloc(a, sizeof(MatrixRecord));
    *m = in->body;
    m->values = arena_alloc(a, sizeof(float) * (n ? n : 1));
    memcpy(m->values, b->acc, sizeof(float) * n);
    ((ReferenceRecord *)res)->reference = m;
    return res;
}

static void histogram(const PixelBuffer *p, const GradientSample *r, double hist[32]) {
    int x0, y0, x1, y1;
    double total = 0;
    memset(hist, 0, sizeof(double) * 32);
    roi(r, p->width, p->height, &x0, &y0, &x1, &y1);
    for (int y = y0; y < y1; y++)
        for (int x = x0; x < x1; x++) { hist[gray(p, x, y) / 8]++; total++; }
    if (total > 0) for (int i = 0; i < 32; i++) hist[i] /= total;
}

static double compare(const double *h1, const double *h2, int method) {
    double r = 0;
    if (method == 0) { /* correlation */
        double m1 = 0, m2 = 0, s12 = 0, s1 = 0, s2 = 0;
        for (int i = 0; i < 32; i++) { m1 += h1[i] / 32; m2 += h2[i] / 32; }
        for (int i = 0; i < 32; i++) {
            s12 += (h1[i] - m1) * (h2[i] - m2); s1 += (h1[i] - m1) * (h1[i] - m1); s2 += (h2[i] - m2) * (h2[i] - m2);
        }
        return s1 * s2 > 0 ? s12 / sqrt(s1 * s2) : 1;
    }
    for (int i = 0; i < 32; i++) {
        if (method == 1 && h1[i] > 0) r += (h1[i] - h2[i]) * (h1[i] - h2[i]) / h1[i];
        else if (method == 2) r += fmin(h1[i], h2[i]);
        else if (method == 3) r += sqrt(h1[i] * h2[i]);
    }
    return method == 3 ? sqrt(fmax(0, 1 - r)) : r;
}

static void *color(Brick *b, const MultiBufferRecord *in, void *res) {
    double h1[32], h2[32];
    histogram(&in->first, &in->pair, h1);
    histogram(&in->second, &in->pair, h2);
    ((ValueResult *)res)->value = compare(h1, h2, ((const MethodRecord *)b->options)->method);
    return res;
}

static int area_of(const int *labels, int n, int id) {
    int a = 0;
    for (int i = 0; i < n; i++) a += labels[i] == id;
    return a;
}

static void *contour(Brick *b, const ComplexRecord *in, Arena *a, void *res) {
    const ApproximationSettings *o = (const ApproximationSettings *)b->options;
    int w = in->descriptor.width, h = in->descriptor.height, *labels = malloc(sizeof(int) * (size_t)w * h + 1);
    uint8_t *mask = calloc((size_t)w * h + 1, 1);
    int x0, y0, x1, y1;
    roi(&in->pair, w, h, &x0, &y0, &x1, &y1);
    for (int y = y0; y < y1; y++)
        for (int x = x0; x < x1; x++) mask[y * w + x] = in->descriptor.data[y * w + x] != 0;
    int count = label(mask, w, h, labels), best = 0;
    double best_value = -1;
    for (int id = 1; id <= count; id++) {
        double value;
        if (o->contour == 0) value = area_of(labels, w * h, id);
        else {
            EdgeSegment *e = contour_of(a, labels, w, h, id, 0, area_of(labels, w * h, id));
            if (o->contour == 2) value = e->end;
            else { int bx0, by0, bx1, by1; bounds(e, &bx0, &by0, &bx1, &by1); value = hypot(bx1 - bx0, by1 - by0); }
        }
        if (value > best_value) { best_value = value; best = id; }
    }
    ((NodeLink *)res)->node = best ? contour_of(a, labels, w, h, best, o->approximation == 2, area_of(labels, w * h, best))
                                   : arena_alloc(a, sizeof(EdgeSegment));
    free(labels);
    free(mask);
    return res;
}

static void *clusterer(Brick *b, const ImageInput *in, Arena *a, void *res) {
    const ScoredValue *o = (const ScoredValue *)b->options;
    const PixelBuffer *p = &in->body;
    int w = p->width, h = p->height, *labels = malloc(sizeof(int) * (size_t)w * h + 1);
    uint8_t *mask = malloc((size_t)w * h + 1);
    for (int y = 0; y < h; y++)
        for (int x = 0; x < w; x++) mask[y * w + x] = gray(p, x, y) > 0;
    int count = label(mask, w, h, labels), kept = 0;
    PointerPoint *clusters = arena_alloc(a, sizeof(PointerPoint) * (size_t)(count + 1));
    for (int id = 1; id <= count; id++) {
        double area = 0, sx = 0, sy = 0;
        for (int i = 0; i < w * h; i++) if (labels[i] == id) { area++; sx += i % w; sy += i / w; }
        if (area < o->score) continue;
        clusters[kept].origin.x = (float)(sx / area);
        clusters[kept].origin.y = (float)(sy / area);
        clusters[kept].pixels = contour_of(a, labels, w, h, id, 0, (int)area);
        kept++;
    }
    ((IndexedRef *)res)->ref = clusters;
    ((IndexedRef *)res)->index = kept;
    free(labels);
    free(mask);
    return res;
}

static void *intersection(const TripleRecord *in, void *res) {
    int ax0, ay0, ax1, ay1, bx0, by0, bx1, by1, count = 0;
    if (in->first.index > 0 && in->second.index > 0) {
        bounds(&in->first, &ax0, &ay0, &ax1, &ay1);
        bounds(&in->second, &bx0, &by0, &bx1, &by1);
        for (int y = ay0 > by0 ? ay0 : by0; y <= (ay1 < by1 ? ay1 : by1); y++)
            for (int x = ax0 > bx0 ? ax0 : bx0; x <= (ax1 < bx1 ? ax1 : bx1); x++)
                count += inside(x, y, &in->first) && inside(x, y, &in->second);
    }
    ((CountedIdentity *)res)->count = count;
    return res;
}

static void *mask_range(const IntRange *in, Arena *a, void *res) {
    const PixelBuffer *p = &in->body;
    RawBuffer *m = arena_alloc(a, sizeof(RawBuffer));
    m->width = p->width;
    m->height = p->height;
    m->data = arena_alloc(a, (size_t)p->width * p->height + 1);
    for (int y = 0; y < p->height; y++)
        for (int x = 0; x < p->width; x++) {
            int g = gray(p, x, y);
            m->data[y * p->width + x] = g >= in->start && g <= in->end ? 255 : 0;
        }
    ((BufferLink *)res)->buffer = m;
    return res;
}

/* weighted mean over a 5x5 window; weights fall with the difference to the centre value */
static void *denoise(Brick *b, const ImageInput *in, Arena *a, void *res) {
    const PixelBuffer *p = &in->body;
    float hs = ((const KeyOnly *)b->options)->key.score;
    double h2 = (hs > 0 ? hs : 10.0) * (hs > 0 ? hs : 10.0);
    int ch = channels(p);
    PixelBuffer *out = new_image(a, p->width, p->height, ch, p->length);
    for (int y = 0; y < p->height; y++)
        for (int x = 0; x < p->width; x++)
            for (int c = 0; c < ch; c++) {
                double centre = p->data[(size_t)y * p->stride + x * ch + c], sum = 0, wsum = 0;
                for (int dy = -2; dy <= 2; dy++)
                    for (int dx = -2; dx <= 2; dx++) {
                        int nx = x + dx, ny = y + dy;
                        if (nx < 0 || ny < 0 || nx >= p->width || ny >= p->height) continue;
                        double v = p->data[(size_t)ny * p->stride + nx * ch + c], wgt = exp(-(v - centre) * (v - centre) / h2);
                        sum += wgt * v;
                        wsum += wgt;
                    }
                out->data[(size_t)y * out->stride + x * ch + c] = (uint8_t)lround(sum / wsum);
            }
    ((ImageResult *)res)->image = out;
    return res;
}

static void *abs_diff(const TripleIndex *in, Arena *a, void *res) {
    const PixelBuffer *p = &in->first, *q = &in->second;
    int w = p->width < q->width ? p->width : q->width, h = p->height < q->height ? p->height : q->height;
    int ch = channels(p) < channels(q) ? channels(p) : channels(q);
    PixelBuffer *out = new_image(a, w, h, ch, p->length);
    for (int y = 0; y < h; y++)
        for (int x = 0; x < w * ch; x++)
            out->data[(size_t)y * out->stride + x] = (uint8_t)abs(p->data[(size_t)y * p->stride + x] - q->data[(size_t)y * q->stride + x]);
    ((ImageResult *)res)->image = out;
    return res;
}

/* samples the flow field at count points of the segment and projects it on the segment normal */
static void *of_line(const RegionRecord *in, Arena *a, void *res) {
    const IndexedPoint *f = in->min.points;
    int count = in->flags > 0 ? in->flags : 0;
    float *values = arena_alloc(a, sizeof(float) * (size_t)(count + 1));
    if (f && f->row > 0 && f->column > 0) {
        double sx = in->max.x * (f->column - 1), sy = in->max.y * (f->row - 1);
        double ex = in->extent.x * (f->column - 1), ey = in->extent.y * (f->row - 1);
        double len = hypot(ex - sx, ey - sy), nx = len > 0 ? -(ey - sy) / len : 0, ny = len > 0 ? (ex - sx) / len : 0;
        for (int i = 0; i < count; i++) {
            double t = (i + 0.5) / count;
            int c = (int)lround(sx + (ex - sx) * t), r = (int)lround(sy + (ey - sy) * t);
            FloatPoint v = f->points[r * f->column + c];
            values[i] = (float)(v.x * nx + v.y * ny);
        }
    }
    ((PointerRecord *)res)->values = values;
    ((PointerRecord *)res)->count = count;
    return res;
}

static void *rect_extract(const ExtendedRecord *in, Arena *a, void *res) {
    const PixelBuffer *p = &in->body;
    int w = in->mode.x > 0 ? in->mode.x : 0, h = in->mode.y > 0 ? in->mode.y : 0, ch = channels(p);
    double th = in->scale * M_PI / 180.0, cs = cos(th), sn = sin(th);
    PixelBuffer *out = new_image(a, w, h, ch, p->length);
    for (int v = 0; v < h; v++)
        for (int u = 0; u < w; u++) {
            double dx = u - w / 2.0 + 0.5, dy = v - h / 2.0 + 0.5;
            int x = (int)lround(in->tag.x + dx * cs - dy * sn), y = (int)lround(in->tag.y + dx * sn + dy * cs);
            if (x < 0 || y < 0 || x >= p->width || y >= p->height) continue;
            memcpy(out->data + (size_t)v * out->stride + u * ch, p->data + (size_t)y * p->stride + x * ch, ch);
        }
    ((ImageResult *)res)->image = out;
    return res;
}

/* people detector: an upright window (width = height / 2) scores when both inner quarters hold
   edge energy (the two flanks of a body) and the outer quarters do not:
   score = (min(inner) - max(outer)) / (min(inner) + max(outer) + 1); overlapping hits are
   suppressed. grad is summed in an integral image, so each window costs a few lookups. */
static double box_mean(const double *sum, int w, int x0, int y0, int x1, int y1) {
    int stride = w + 1;
    double s = sum[y1 * stride + x1] - sum[y0 * stride + x1] - sum[y1 * stride + x0] + sum[y0 * stride + x0];
    int n = (x1 - x0) * (y1 - y0);
    return n > 0 ? s / n : 0;
}

static double window_score(const double *sum, int w, int x, int y, int ww, int wh) {
    int q = ww / 4;
    double o0 = box_mean(sum, w, x, y, x + q, y + wh), i1 = box_mean(sum, w, x + q, y, x + 2 * q, y + wh);
    double i2 = box_mean(sum, w, x + 2 * q, y, x + 3 * q, y + wh), o3 = box_mean(sum, w, x + 3 * q, y, x + ww, y + wh);
    double inner = fmin(i1, i2), outer = fmax(o0, o3);
    return inner > outer ? (inner - outer) / (inner + outer + 1) : 0;
}

static double overlap(const GradientSample *a, const GradientSample *b) {
    double x0 = fmax(a->gradient.x, b->gradient.x), y0 = fmax(a->gradient.y, b->gradient.y);
    double x1 = fmin(a->gradient.x + a->offset.x, b->gradient.x + b->offset.x);
    double y1 = fmin(a->gradient.y + a->offset.y, b->gradient.y + b->offset.y);
    if (x1 <= x0 || y1 <= y0) return 0;
    double i = (x1 - x0) * (y1 - y0);
    return i / (a->offset.x * a->offset.y + b->offset.x * b->offset.y - i);
}

static void *human(Brick *b, const ContourRecord *in, Arena *a, void *res) {
    const TripleScore *o = (const TripleScore *)b->options;
    const PixelBuffer *p = &in->label;
    int w = p->width, h = p->height, step = o->a >= 1 ? (int)o->a : 8, max = 256, n = 0;
    double *sum = calloc((size_t)(w + 1) * (h + 1), sizeof(double));
    for (int y = 0; y < h; y++)
        for (int x = 0; x < w; x++) {
            double g = 0;
            if (x > 0 && y > 0 && x < w - 1 && y < h - 1)
                g = (abs(gray(p, x + 1, y) - gray(p, x - 1, y)) + abs(gray(p, x, y + 1) - gray(p, x, y - 1))) / 2.0;
            sum[(y + 1) * (w + 1) + x + 1] = g + sum[y * (w + 1) + x + 1] + sum[(y + 1) * (w + 1) + x] - sum[y * (w + 1) + x];
        }
    WeightedValue *hits = calloc((size_t)max, sizeof(WeightedValue));
    int areas = in->flag || in->tag.count == 0 ? 1 : in->tag.count;
    GradientSample whole = { { 0, 0 }, { 1, 1 } };
    for (int k = 0; k < areas; k++) {
        int x0, y0, x1, y1;
        roi(in->flag || in->tag.count == 0 ? &whole : &in->tag.items[k], w, h, &x0, &y0, &x1, &y1);
        int minh = (int)(o->c * h) > 16 ? (int)(o->c * h) : 16;
        for (int wh = minh; wh <= y1 - y0; wh = wh * 5 / 4 + 1) {
            int ww = wh / 2;
            for (int y = y0; y + wh <= y1; y += step)
                for (int x = x0; x + ww <= x1 && ww >= 8; x += step) {
                    double s = window_score(sum, w, x, y, ww, wh);
                    if (s < o->key.score || s <= 0) continue;
                    GradientSample box = { { (float)x / w, (float)y / h }, { (float)ww / w, (float)wh / h } };
                    int merged = 0;
                    for (int i = 0; i < n; i++)
                        if (overlap(&hits[i].value, &box) > 0.3) {
                            if (s > hits[i].weight) { hits[i].weight = s; hits[i].value = box; }
                            merged = 1;
                            break;
                        }
                    if (!merged && n < max) { hits[n].weight = s; hits[n].value = box; n++; }
                }
        }
    }
    CountedHandle2 *r = res;
    r->count = n;
    r->owner = arena_alloc(a, sizeof(WeightedValue) * (size_t)(n + 1));
    memcpy(r->owner, hits, sizeof(WeightedValue) * (size_t)n);
    free(hits);
    free(sum);
    return res;
}

int Process(Brick *b, const void *input, void **result) {
    static const size_t sizes[] = { sizeof(ImageResult), sizeof(ValueResult), sizeof(NodeLink), sizeof(ValueResult),
        sizeof(IndexedRef), sizeof(CountedIdentity), sizeof(BufferLink), sizeof(ImageResult), sizeof(ImageResult),
        sizeof(PointerRecord), sizeof(ImageResult), sizeof(ReferenceRecord), sizeof(CountedHandle2) };
    Arena *a;
    if (b == NULL || input == NULL || result == NULL) return 1;
    void *res = new_result(sizes[b->kind], &a);
    switch (b->kind) {
    case K_BACKGROUND: background(b, input, a, res); break;
    case K_COLOR: color(b, input, res); break;
    case K_CONTOUR: contour(b, input, a, res); break;
    case K_CONTOUR_RATE: {
        const DoubleRecord *in = input;
        ((ValueResult *)res)->value = match_shapes(&in->minimum, &in->maximum, ((const ShapeMatchParams *)b->options)->method);
        break;
    }
    case K_CLUSTERER: clusterer(b, input, a, res); break;
    case K_INTERSECTION: intersection(input, res); break;
    case K_MASK: mask_range(input, a, res); break;
    case K_DENOISE: denoise(b, input, a, res); break;
    case K_ABS: abs_diff(input, a, res); break;
    case K_OF_LINE: of_line(input, a, res); break;
    case K_RECT: rect_extract(input, a, res); break;
    case K_FLOAT_UPDATER: float_updater(b, input, a, res); break;
    case K_HUMAN: human(b, input, a, res); break;
    }
    *result = res;
    return 0;
}

void ReleaseResult(Brick *b, void *result) {
    (void)b;
    if (result == NULL) return;
    Arena *a = (Arena *)((char *)result - sizeof(Arena));
    for (Block *blk = a->blocks; blk;) { Block *next = blk->next; free(blk); blk = next; }
    free(a);
}

int GetState(Brick *b) {
    if (b->kind != K_BACKGROUND && b->kind != K_FLOAT_UPDATER) return READY;
    int frames = ((const BackgroundSettings *)b->options)->learning_frames;
    if (b->frames == 0) return PREPARING;
    return b->frames < frames ? UPDATING : READY;
}

void Release(void **handle) {
    Brick *b = *handle;
    if (b) { free(b->acc); free(b); }
    *handle = NULL;
}
