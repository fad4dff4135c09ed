/*
 * Stand-in for the native tracking engine that 002_part P/Invokes as "Tracker64.dll" (mapped by
 * 002_part.dll.config). It is not the original engine: it splits the frame into 8x8 blocks,
 * marks the blocks whose mean grey level differs from a running reference by more than the
 * noise level, joins neighbouring marked blocks into motion objects (labels 1..n in a block map)
 * and follows them from frame to frame by overlap, giving each a blob id that it keeps.
 * Record layouts mirror the C# structs of 013_Gardalor (Analysis/IFrame.cs) and 002_part.
 */
#include <math.h>
#include <stdint.h>
#include <stdlib.h>
#include <string.h>

#define BLOCK 8
enum { SUCCESS = 0, RES_INDEX_OUT_OF_RANGE = 1, RES_DETECTOR_NOT_READY = 2, RES_INTERNAL_ERROR = 4 };

typedef struct {
    int32_t width, height, bgr24stride, yCbCrLength;
    int64_t timeStamp;
    uint8_t *bgr24ForEachBlock, *yCbCrForEachBlock, *prevGrayFrameBytes;
    int32_t isFullDecode, isNeedFullDecode;
    double fullAnalyzeFPS;
    int32_t isPresentMV, isShadowDetecting, IsDrawMovingRects, IsDebugWriting, isMpeg4Optimized,
        isH264PartlyOptimized, isIndependentFrame;
} DetectionInfo;
typedef struct { int16_t *motionX, *motionY; int32_t motionLenght; int16_t mapWidth, mapHeight, minX, maxX, minY, maxY; } MDObjectInfo;
typedef struct { int32_t motionObjectsCount; int16_t *motionBlocks; uint8_t *colormap; } MDZoneDetectionInfo;
typedef struct { int32_t mdZonesCount, IsNeedFullDecode, IsPresentMV; } MDResultInfo;
typedef struct { uint8_t *map; int32_t mapWidth, mapHeight; float noiseLevel, minObjWidth, minObjHeight; } MDZoneInfo;
typedef struct { float NoiseLevel; } ChannelOptions;
typedef struct { int32_t motionObjectIndex; int64_t uniqueBlobID; } GroupDescription;

typedef struct {
    int16_t *xs, *ys;
    int count;
    int16_t minX, maxX, minY, maxY;
    int64_t blob;
} Object;

typedef struct {
    float noise;
    int mw, mh, width, height, frames, next_object;
    float *reference;
    int16_t *labels;
    Object *objects, *previous;
    int count, previous_count;
    int64_t next_blob;
} Tracker;

static int non_caching;

void StartNonCachingMode(void) { non_caching = 1; }

int f21(Tracker **t, const ChannelOptions *o) {
    *t = calloc(1, sizeof(Tracker));
    if (*t == NULL) return 2;
    (*t)->noise = o && o->NoiseLevel > 0 ? o->NoiseLevel : 10.0f;
    (*t)->next_blob = 1;
    return 0;
}

static void free_objects(Object *objects, int count) {
    for (int i = 0; i < count; i++) { free(objects[i].xs); free(objects[i].ys); }
    free(objects);
}

void f22(Tracker **t) {
    if (*t == NULL) return;
    free((*t)->reference);
    free((*t)->labels);
    free_objects((*t)->objects, (*t)->count);
    free_objects((*t)->previous, (*t)->previous_count);
    free(*t);
    *t = NULL;
}

static int overlap(const Object *a, const Object *b) {
    int w = (a->maxX < b->maxX ? a->maxX : b->maxX) - (a->minX > b->minX ? a->minX : b->minX) + 1;
    int h = (a->maxY < b->maxY ? a->maxY : b->maxY) - (a->minY > b->minY ? a->minY : b->minY) + 1;
    return w > 0 && h > 0 ? w * h : 0;
}

/* finds moving blocks from block means, labels them and follows the objects */
static int analyse(Tracker *t, const float *means, int mw, int mh) {
    int n = mw * mh;
    if (t->reference == NULL || t->mw != mw || t->mh != mh) {
        free(t->reference);
        free(t->labels);
        t->reference = malloc(sizeof(float) * n);
        t->labels = calloc(n, sizeof(int16_t));
        memcpy(t->reference, means, sizeof(float) * n);
        t->mw = mw;
        t->mh = mh;
        t->frames = 0;
    }
    uint8_t *moving = calloc(n, 1);
    for (int i = 0; i < n; i++) {
        moving[i] = fabsf(means[i] - t->reference[i]) > t->noise;
        t->reference[i] += (moving[i] ? 0.01f : 0.1f) * (means[i] - t->reference[i]);
    }
    t->frames++;

    free_objects(t->previous, t->previous_count);
    t->previous = t->objects;
    t->previous_count = t->count;
    t->objects = NULL;
    t->count = 0;
    t->next_object = 0;
    memset(t->labels, 0, sizeof(int16_t) * n);

    int *queue = malloc(sizeof(int) * n);
    for (int s = 0; s < n; s++) {
        if (!moving[s] || t->labels[s]) continue;
        Object o = { malloc(sizeof(int16_t) * n), malloc(sizeof(int16_t) * n), 0, INT16_MAX, INT16_MIN, INT16_MAX, INT16_MIN, 0 };
        int head = 0, tail = 0, label = t->count + 1;
        t->labels[s] = (int16_t)label;
        queue[tail++] = s;
        while (head < tail) {
            int c = queue[head++], x = c % mw, y = c / mw;
            o.xs[o.count] = (int16_t)x;
            o.ys[o.count] = (int16_t)y;
            o.count++;
            if (x < o.minX) o.minX = (int16_t)x;
            if (x > o.maxX) o.maxX = (int16_t)x;
            if (y < o.minY) o.minY = (int16_t)y;
            if (y > o.maxY) o.maxY = (int16_t)y;
            for (int dy = -1; dy <= 1; dy++)
                for (int dx = -1; dx <= 1; dx++) {
                    int nx = x + dx, ny = y + dy;
                    if (nx < 0 || ny < 0 || nx >= mw || ny >= mh) continue;
                    int k = ny * mw + nx;
                    if (moving[k] && !t->labels[k]) { t->labels[k] = (int16_t)label; queue[tail++] = k; }
                }
        }
        /* the blob id of the previous object it overlaps most, else a new one */
        int best = 0;
        for (int p = 0; p < t->previous_count; p++) {
            int a = overlap(&o, &t->previous[p]);
            if (a > best) { best = a; o.blob = t->previous[p].blob; }
        }
        if (best == 0) o.blob = t->next_blob++;
        t->objects = realloc(t->objects, sizeof(Object) * (t->count + 1));
        t->objects[t->count++] = o;
    }
    free(queue);
    free(moving);
    return SUCCESS;
}

static int gray(const uint8_t *px) { return (px[0] + px[1] + px[2]) / 3; }

int Detect(Tracker **t, DetectionInfo *info) {
    if (*t == NULL || info->bgr24ForEachBlock == NULL) return RES_DETECTOR_NOT_READY;
    int mw = info->width / BLOCK, mh = info->height / BLOCK;
    if (mw < 1 || mh < 1) return RES_INTERNAL_ERROR;
    float *means = calloc((size_t)mw * mh, sizeof(float));
    for (int by = 0; by < mh; by++)
        for (int bx = 0; bx < mw; bx++) {
            int sum = 0;
            for (int y = by * BLOCK; y < (by + 1) * BLOCK; y++)
                for (int x = bx * BLOCK; x < (bx + 1) * BLOCK; x++)
                    sum += gray(info->bgr24ForEachBlock + (size_t)y * info->bgr24stride + x * 3);
            means[by * mw + bx] = (float)sum / (BLOCK * BLOCK);
        }
    (*t)->width = info->width;
    (*t)->height = info->height;
    int r = analyse(*t, means, mw, mh);
    free(means);
    return r;
}

/* the frame (BGR24, rows of width * 3 bytes) against a background of one grey value a pixel,
   with the size of the last detected frame */
int ProcessImage(Tracker **t, const uint8_t *bytes, const int *background) {
    Tracker *k = *t;
    if (k == NULL || k->width == 0) return RES_DETECTOR_NOT_READY;
    int mw = k->width / BLOCK, mh = k->height / BLOCK;
    float *means = calloc((size_t)mw * mh, sizeof(float));
    for (int by = 0; by < mh; by++)
        for (int bx = 0; bx < mw; bx++) {
            int sum = 0, ref = 0;
            for (int y = by * BLOCK; y < (by + 1) * BLOCK; y++)
                for (int x = bx * BLOCK; x < (bx + 1) * BLOCK; x++) {
                    sum += gray(bytes + ((size_t)y * k->width + x) * 3);
                    ref += background[y * k->width + x];
                }
            means[by * mw + bx] = (float)sum / (BLOCK * BLOCK);
            if (k->reference && k->mw == mw && k->mh == mh) k->reference[by * mw + bx] = (float)ref / (BLOCK * BLOCK);
        }
    int r = analyse(k, means, mw, mh);
    free(means);
    return r;
}

int GetGroupCount(Tracker **t) { return *t ? (*t)->count : 0; }

int GetGroup(Tracker **t, int index, GroupDescription *g) {
    if (*t == NULL || index < 0 || index >= (*t)->count) return RES_INDEX_OUT_OF_RANGE;
    g->motionObjectIndex = index + 1;
    g->uniqueBlobID = (*t)->objects[index].blob;
    return SUCCESS;
}

int CheckResult(Tracker **t, MDResultInfo *r) {
    if (*t == NULL) return RES_DETECTOR_NOT_READY;
    r->mdZonesCount = 1;
    r->IsNeedFullDecode = 1;
    r->IsPresentMV = 0;
    return SUCCESS;
}

int GetZoneDetection(Tracker **t, MDZoneDetectionInfo *z) {
    if (*t == NULL || (*t)->labels == NULL) return RES_DETECTOR_NOT_READY;
    z->motionObjectsCount = (*t)->count;
    z->motionBlocks = (*t)->labels;
    z->colormap = NULL;
    (*t)->next_object = 0;
    return SUCCESS;
}

int GetObjectInfo(Tracker **t, MDObjectInfo *o) {
    Tracker *k = *t;
    if (k == NULL || k->next_object >= k->count) return RES_INDEX_OUT_OF_RANGE;
    Object *s = &k->objects[k->next_object++];
    o->motionX = s->xs;
    o->motionY = s->ys;
    o->motionLenght = s->count;
    o->mapWidth = (int16_t)k->mw;
    o->mapHeight = (int16_t)k->mh;
    o->minX = s->minX; o->maxX = s->maxX; o->minY = s->minY; o->maxY = s->maxY;
    return SUCCESS;
}

/* zones are not kept by this engine: the whole frame is one zone */
int ReleaseZone(Tracker **t, MDZoneInfo *z) { (void)z; return *t ? SUCCESS : RES_DETECTOR_NOT_READY; }

int FreeDetector(Tracker **t) {
    if (*t == NULL) return RES_DETECTOR_NOT_READY;
    free_objects((*t)->previous, (*t)->previous_count);
    (*t)->previous = NULL;
    (*t)->previous_count = 0;
    return SUCCESS;
}
