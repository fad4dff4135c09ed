/*
 * Stand-in for sfd64.dll, the native smoke classifier that 051_FireDetectorLogics calls (NativeDetector).
 * It is not the original classifier: it looks for haze. The frame (BGR24) is cut into 8x8 blocks; each block's
 * grey level, colourfulness and edge strength are compared with the block's learnt background. A block is hazy
 * when it is light and grey and has lost edges that its background had; hazy blocks stop updating the
 * background. The score is the mean haze of the hazy blocks (0 when fewer than MIN_BLOCKS), smoothed over
 * frames; the result rectangle is the hazy blocks' bounding box in fractions of the frame.
 * InitBigDetector refuses (returns -1) when the classifier folder does not exist.
 */
#include <stdint.h>
#include <stdlib.h>
#include <string.h>
#include <sys/stat.h>

#define BLOCK 8
#define MIN_BLOCKS 4
#define MIN_EDGE 8.0      /* background edge strength below which a block is not judged */
#define MAX_GREY_SAT 40.0 /* colourfulness (max - min channel) of a grey block */
#define MIN_LIGHT 60.0    /* smoke is light: darker blocks are not hazy */
#define HAZY 0.5          /* share of lost edge strength from which a block is hazy */
#define LEARN 0.05        /* background update rate */

typedef struct { uint8_t *data; int32_t length; } NativeBuffer;
typedef struct { uint8_t *data; int32_t width, height, stride; } ImageBuffer;
typedef struct { double score, x, y, width, height; } DetectionResult;
typedef struct { double light, sat, edge; } BlockStats;

typedef struct {
    int cols, rows, learnt;
    BlockStats *background;
    double score;
    DetectionResult result;
} Detector;

int32_t InitBigDetector(Detector **handle, int32_t width, int32_t height, NativeBuffer *settings)
{
    char path[4096];
    struct stat st;
    int n = settings->length < (int)sizeof(path) - 1 ? settings->length : (int)sizeof(path) - 1;
    for (int i = 0; i < n; i++)
        path[i] = settings->data[i] == '\\' ? '/' : (char)settings->data[i];
    path[n] = 0;
    if (stat(path, &st) != 0 || !S_ISDIR(st.st_mode) || width < BLOCK || height < BLOCK)
        return -1;
    Detector *d = calloc(1, sizeof(Detector));
    d->cols = width / BLOCK;
    d->rows = height / BLOCK;
    d->background = calloc((size_t)d->cols * d->rows, sizeof(BlockStats));
    *handle = d;
    return 0;
}

static double grey(const uint8_t *p) { return 0.114 * p[0] + 0.587 * p[1] + 0.299 * p[2]; }

static BlockStats measure(const ImageBuffer *f, int bx, int by)
{
    BlockStats s = {0, 0, 0};
    int n = 0;
    for (int y = by * BLOCK; y < (by + 1) * BLOCK; y++)
        for (int x = bx * BLOCK; x < (bx + 1) * BLOCK; x++) {
            const uint8_t *p = f->data + (size_t)y * f->stride + 3 * x;
            int max = p[0], min = p[0];
            for (int c = 1; c < 3; c++) { if (p[c] > max) max = p[c]; if (p[c] < min) min = p[c]; }
            s.light += grey(p);
            s.sat += max - min;
            if (x + 1 < f->width && y + 1 < f->height) {
                double g = grey(p);
                s.edge += (g > grey(p + 3) ? g - grey(p + 3) : grey(p + 3) - g)
                        + (g > grey(p + f->stride) ? g - grey(p + f->stride) : grey(p + f->stride) - g);
            }
            n++;
        }
    s.light /= n; s.sat /= n; s.edge /= n;
    return s;
}

void ProcessBigDetector(Detector **handle, ImageBuffer *frame)
{
    Detector *d = *handle;
    if (!d) return;
    int cols = frame->width / BLOCK < d->cols ? frame->width / BLOCK : d->cols;
    int rows = frame->height / BLOCK < d->rows ? frame->height / BLOCK : d->rows;
    int hazy = 0, minX = cols, minY = rows, maxX = -1, maxY = -1;
    double haze = 0;
    for (int by = 0; by < rows; by++)
        for (int bx = 0; bx < cols; bx++) {
            BlockStats cur = measure(frame, bx, by);
            BlockStats *bg = &d->background[by * d->cols + bx];
            if (!d->learnt) { *bg = cur; continue; }
            double h = 0;
            if (bg->edge >= MIN_EDGE && cur.sat <= MAX_GREY_SAT && cur.light >= MIN_LIGHT) {
                h = 1.0 - cur.edge / bg->edge;
                if (h < 0) h = 0;
            }
            if (h >= HAZY) {
                hazy++; haze += h;
                if (bx < minX) minX = bx;
                if (by < minY) minY = by;
                if (bx > maxX) maxX = bx;
                if (by > maxY) maxY = by;
            } else {
                bg->light += LEARN * (cur.light - bg->light);
                bg->sat += LEARN * (cur.sat - bg->sat);
                bg->edge += LEARN * (cur.edge - bg->edge);
            }
        }
    d->learnt = 1;
    double raw = hazy >= MIN_BLOCKS ? haze / hazy : 0;
    d->score = 0.5 * d->score + 0.5 * raw;
    d->result.score = d->score;
    if (hazy >= MIN_BLOCKS) {
        d->result.x = (double)minX * BLOCK / frame->width;
        d->result.y = (double)minY * BLOCK / frame->height;
        d->result.width = (double)(maxX - minX + 1) * BLOCK / frame->width;
        d->result.height = (double)(maxY - minY + 1) * BLOCK / frame->height;
    }
}

void GetResultBigDetector(Detector **handle, DetectionResult *result)
{
    if (*handle) *result = (*handle)->result;
}

void ClearBigDetector(Detector **handle)
{
    if (!*handle) return;
    free((*handle)->background);
    free(*handle);
    *handle = NULL;
}
