/*
 * Stand-in for the native face engine that 026_part P/Invokes as "ThreeDiVi.Invoke.dll" (mapped by
 * 026_part.dll.config). It is not the original engine. Starting the service checks the engine's
 * install (its configuration folder) and then its licence, and the licence check always refuses:
 * no service ever starts, so every other call answers "service not started".
 * Behind that check it does a plain version of the engine's work on its input: a capturer reads
 * min_size/max_size (pixels) from its configuration file; the search marks 8x8 blocks of a BGR24
 * frame whose pixels are mostly skin-coloured, joins neighbouring blocks into regions and keeps the
 * regions of face-like shape and size; the index of a face is its 8x8 grid of mean grey levels,
 * normalised, and two indexes compare by cosine likeness scaled to 0..1.
 */
#include <math.h>
#include <stdint.h>
#include <stdio.h>
#include <stdlib.h>
#include <string.h>
#include <sys/stat.h>

enum { OK = 0, NO_CONFIG_FOLDER = 1, NO_LICENCE = 2, NOT_STARTED = 3, BAD_CONFIG = 4 };
#define BLOCK 8
#define GRID 8
#define INDEX_BYTES (GRID * GRID * (int)sizeof(float))

#pragma pack(push, 1)
typedef struct { int32_t left, top, width, height; void *index; } Face;
#pragma pack(pop)
typedef struct { int min_size, max_size; Face *faces; int count; } Capturer;
typedef struct { float v[GRID * GRID]; } Index;

static int service_started = 0;
static char config_folder[4096];

uint32_t threedivi_init_service(const char *library_path, const char *config_dir)
{
    struct stat st;
    (void)library_path;
    if (config_dir == NULL || stat(config_dir, &st) != 0 || !S_ISDIR(st.st_mode))
        return NO_CONFIG_FOLDER;
    snprintf(config_folder, sizeof config_folder, "%s", config_dir);
    /* The licence check: this stand-in holds no licence and accepts none. */
    return NO_LICENCE;
}

void threedivi_remove_service(void) { service_started = 0; }

static int read_tag(const char *text, const char *tag)
{
    char open[64];
    snprintf(open, sizeof open, "<%s>", tag);
    const char *at = strstr(text, open);
    return at ? atoi(at + strlen(open)) : 0;
}

uint32_t threedivi_create_capturer(const char *config_file, void **capturer)
{
    if (!service_started) return NOT_STARTED;
    char path[8192];
    snprintf(path, sizeof path, "%s/%s", config_folder, config_file);
    FILE *f = fopen(path, "rb");
    if (!f) return BAD_CONFIG;
    char text[65536];
    size_t n = fread(text, 1, sizeof text - 1, f);
    fclose(f);
    text[n] = 0;
    Capturer *c = calloc(1, sizeof *c);
    c->min_size = read_tag(text, "min_size");
    c->max_size = read_tag(text, "max_size");
    *capturer = c;
    return OK;
}

void threedivi_remove_capturer(void *capturer)
{
    Capturer *c = capturer;
    if (!c) return;
    free(c->faces);
    free(c);
}

static int is_skin(const uint8_t *p)
{
    int b = p[0], g = p[1], r = p[2];
    int lo = g < b ? g : b;
    return r > 95 && g > 40 && b > 20 && r > g && r > b && r - lo > 15 && abs(r - g) > 15;
}

static Index *make_index(const uint8_t *bgr, int width, Face *face)
{
    Index *ix = calloc(1, sizeof *ix);
    double sum = 0, norm = 0;
    for (int gy = 0; gy < GRID; gy++)
        for (int gx = 0; gx < GRID; gx++) {
            int x0 = face->left + gx * face->width / GRID, x1 = face->left + (gx + 1) * face->width / GRID;
            int y0 = face->top + gy * face->height / GRID, y1 = face->top + (gy + 1) * face->height / GRID;
            double grey = 0;
            int count = 0;
            for (int y = y0; y < y1; y++)
                for (int x = x0; x < x1; x++, count++) {
                    const uint8_t *p = bgr + ((size_t)y * width + x) * 3;
                    grey += 0.114 * p[0] + 0.587 * p[1] + 0.299 * p[2];
                }
            ix->v[gy * GRID + gx] = (float)(count ? grey / count : 0);
            sum += ix->v[gy * GRID + gx];
        }
    for (int i = 0; i < GRID * GRID; i++) { ix->v[i] -= (float)(sum / (GRID * GRID)); norm += ix->v[i] * ix->v[i]; }
    for (int i = 0; i < GRID * GRID && norm > 0; i++) ix->v[i] /= (float)sqrt(norm);
    return ix;
}

uint32_t threedivi_analyse(void *capturer, const uint8_t *bgr, int32_t width, int32_t height, void **result, int32_t *size,
                           int32_t make_indexes)
{
    if (!service_started) return NOT_STARTED;
    Capturer *c = capturer;
    c->count = 0;
    int bw = width / BLOCK, bh = height / BLOCK;
    int *label = calloc((size_t)bw * bh + 1, sizeof *label), *stack = malloc(((size_t)bw * bh + 1) * sizeof *stack);
    for (int by = 0; by < bh; by++)
        for (int bx = 0; bx < bw; bx++) {
            int skin = 0;
            for (int y = 0; y < BLOCK; y++)
                for (int x = 0; x < BLOCK; x++)
                    skin += is_skin(bgr + ((size_t)(by * BLOCK + y) * width + bx * BLOCK + x) * 3);
            label[by * bw + bx] = skin * 2 > BLOCK * BLOCK ? -1 : 0;
        }
    int regions = 0;
    for (int start = 0; start < bw * bh; start++) {
        if (label[start] != -1) continue;
        int top = 0, x0 = bw, x1 = -1, y0 = bh, y1 = -1, blocks = 0;
        label[start] = ++regions;
        stack[top++] = start;
        while (top > 0) {
            int at = stack[--top], x = at % bw, y = at / bw;
            blocks++;
            x0 = x < x0 ? x : x0; x1 = x > x1 ? x : x1;
            y0 = y < y0 ? y : y0; y1 = y > y1 ? y : y1;
            int next[4] = { x > 0 ? at - 1 : -1, x < bw - 1 ? at + 1 : -1, y > 0 ? at - bw : -1, y < bh - 1 ? at + bw : -1 };
            for (int k = 0; k < 4; k++)
                if (next[k] >= 0 && label[next[k]] == -1) { label[next[k]] = regions; stack[top++] = next[k]; }
        }
        Face f = { x0 * BLOCK, y0 * BLOCK, (x1 - x0 + 1) * BLOCK, (y1 - y0 + 1) * BLOCK, NULL };
        double aspect = (double)f.height / f.width;
        int side = f.width > f.height ? f.width : f.height;
        /* Face-like: an upright oval, mostly filled, within the configured size. */
        if (aspect < 0.8 || aspect > 2.0 || blocks * 2 < (x1 - x0 + 1) * (y1 - y0 + 1)) continue;
        if (side < c->min_size || (c->max_size > 0 && side > c->max_size)) continue;
        c->faces = realloc(c->faces, (size_t)(c->count + 1) * sizeof *c->faces);
        if (make_indexes) f.index = make_index(bgr, width, &f);
        c->faces[c->count++] = f;
    }
    free(label);
    free(stack);
    *result = c->faces;
    *size = c->count * (int32_t)sizeof(Face);
    /* The records stay the capturer's until its next search; each index is the caller's to remove. */
    return OK;
}

void threedivi_remove_index(void *index) { free(index); }

uint32_t threedivi_load_index(const void *data, int32_t size, void **index)
{
    if (!service_started) return NOT_STARTED;
    if (size != INDEX_BYTES) return BAD_CONFIG;
    Index *ix = malloc(sizeof *ix);
    memcpy(ix, data, INDEX_BYTES);
    *index = ix;
    return OK;
}

uint32_t threedivi_save_index(void *index, void *(*allocate)(int32_t))
{
    if (!service_started) return NOT_STARTED;
    void *bytes = allocate(INDEX_BYTES);
    memcpy(bytes, index, INDEX_BYTES);
    return OK;
}

uint32_t threedivi_compare_indexes(void *first, void *second, double *likeness)
{
    if (!service_started) return NOT_STARTED;
    const Index *a = first, *b = second;
    double dot = 0;
    for (int i = 0; i < GRID * GRID; i++) dot += (double)a->v[i] * b->v[i];
    *likeness = (1 + dot) / 2;
    return OK;
}
