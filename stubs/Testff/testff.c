/*
 * Stand-in for the gateway's FFmpeg wrapper (Testff.dll: FFmpeg's HLS muxer driven through custom IO).
 * The real library is built on FFmpeg, which cannot be had here. This one does the same job for the streams
 * that the gateway hands it: H.264 access units (Annex B) are muxed into MPEG-TS segments (PAT, PMT, one video
 * PES per access unit with PTS and PCR), a segment is cut at the first key frame after the target duration, and
 * an HLS playlist (sliding window) is rewritten after each segment. Every output (segments, playlist) goes
 * through the caller's IO callbacks (open, write, close), as FFmpeg's custom IO does.
 */
#include <stdint.h>
#include <stdio.h>
#include <stdlib.h>
#include <string.h>

typedef int (*testff_open_cb)(const char *name, int io_type);
typedef int (*testff_write_cb)(int handle, const uint8_t *data, int size);
typedef void (*testff_close_cb)(int handle);

/* The custom IO of the caller (CustomIoFabric). io_type: 0 misc, 1 playlist, 2 transport stream. */
typedef struct {
    testff_open_cb open;
    testff_write_cb write;
    testff_close_cb close;
} testff_fabric;

#define TS 188
#define PID_PMT 0x1000
#define PID_VIDEO 0x100
#define MAX_WINDOW 32

typedef struct {
    testff_fabric io;
    char base[512];
    double target;
    int window;
    int seg_index;
    int seg_handle;
    int64_t seg_start_ms;
    int64_t last_ms;
    int first_seq;
    int count;
    int indexes[MAX_WINDOW];
    double durations[MAX_WINDOW];
    uint8_t cc_pat, cc_pmt, cc_video;
    uint8_t *buf;
    size_t buf_len, buf_cap;
} segmenter;

static uint32_t crc32_mpeg(const uint8_t *data, int len)
{
    uint32_t crc = 0xFFFFFFFF;
    for (int i = 0; i < len; i++) {
        crc ^= (uint32_t)data[i] << 24;
        for (int b = 0; b < 8; b++)
            crc = (crc & 0x80000000) ? (crc << 1) ^ 0x04C11DB7 : crc << 1;
    }
    return crc;
}

static void put(segmenter *s, const uint8_t *data, size_t len)
{
    if (s->buf_len + len > s->buf_cap) {
        s->buf_cap = (s->buf_len + len) * 2;
        s->buf = realloc(s->buf, s->buf_cap);
    }
    memcpy(s->buf + s->buf_len, data, len);
    s->buf_len += len;
}

static int flush(segmenter *s)
{
    int ok = 1;
    if (s->buf_len > 0 && s->seg_handle >= 0)
        ok = s->io.write(s->seg_handle, s->buf, (int)s->buf_len) >= 0;
    s->buf_len = 0;
    return ok;
}

/* One PSI section (PAT or PMT) in one packet. */
static void put_psi(segmenter *s, int pid, uint8_t *cc, const uint8_t *section, int len)
{
    uint8_t p[TS];
    memset(p, 0xFF, TS);
    p[0] = 0x47;
    p[1] = 0x40 | (uint8_t)(pid >> 8);
    p[2] = (uint8_t)pid;
    p[3] = 0x10 | (*cc & 0x0F);
    *cc = (*cc + 1) & 0x0F;
    p[4] = 0; /* pointer field */
    memcpy(p + 5, section, len);
    uint32_t crc = crc32_mpeg(section, len);
    p[5 + len] = crc >> 24; p[6 + len] = crc >> 16; p[7 + len] = crc >> 8; p[8 + len] = crc;
    put(s, p, TS);
}

static void put_tables(segmenter *s)
{
    const uint8_t pat[] = { 0x00, 0xB0, 0x0D, 0x00, 0x01, 0xC1, 0x00, 0x00, 0x00, 0x01, 0xE0 | (PID_PMT >> 8), PID_PMT & 0xFF };
    const uint8_t pmt[] = { 0x02, 0xB0, 0x12, 0x00, 0x01, 0xC1, 0x00, 0x00, 0xE0 | (PID_VIDEO >> 8), PID_VIDEO & 0xFF, 0xF0, 0x00,
                            0x1B, 0xE0 | (PID_VIDEO >> 8), PID_VIDEO & 0xFF, 0xF0, 0x00 };
    put_psi(s, 0, &s->cc_pat, pat, sizeof pat);
    put_psi(s, PID_PMT, &s->cc_pmt, pmt, sizeof pmt);
}

static void put_timestamp(uint8_t *p, int marker, uint64_t ts)
{
    p[0] = (uint8_t)(marker << 4 | ((ts >> 29) & 0x0E) | 1);
    p[1] = (uint8_t)(ts >> 22);
    p[2] = (uint8_t)(((ts >> 14) & 0xFE) | 1);
    p[3] = (uint8_t)(ts >> 7);
    p[4] = (uint8_t)(((ts << 1) & 0xFE) | 1);
}

/* The access unit as one video PES (with an access unit delimiter in front), split into TS packets. */
static void put_pes(segmenter *s, const uint8_t *au, int len, int64_t pts_ms, int is_key)
{
    uint64_t pts = (uint64_t)(pts_ms + 1000) * 90; /* one second of headroom under the PCR */
    uint8_t header[19] = { 0, 0, 1, 0xE0, 0, 0, 0x80, 0x80, 5 };
    put_timestamp(header + 9, 2, pts);
    const uint8_t aud[] = { 0, 0, 0, 1, 0x09, 0xF0 };
    size_t total = 14 + sizeof aud + (size_t)len;
    uint8_t *pes = malloc(total);
    memcpy(pes, header, 14);
    memcpy(pes + 14, aud, sizeof aud);
    memcpy(pes + 14 + sizeof aud, au, len);

    size_t pos = 0;
    int first = 1;
    while (pos < total) {
        uint8_t p[TS];
        p[0] = 0x47;
        p[1] = (uint8_t)((first ? 0x40 : 0) | (PID_VIDEO >> 8));
        p[2] = PID_VIDEO & 0xFF;
        int adaptation = 0; /* bytes of the adaptation field, length byte included */
        uint8_t af[TS];
        if (first) {
            /* PCR on every access unit, 100 ms before its PTS. */
            uint64_t pcr = pts - 9000;
            af[0] = 7;
            af[1] = (uint8_t)(0x10 | (is_key ? 0x40 : 0));
            af[2] = (uint8_t)(pcr >> 25); af[3] = (uint8_t)(pcr >> 17); af[4] = (uint8_t)(pcr >> 9);
            af[5] = (uint8_t)(pcr >> 1); af[6] = (uint8_t)((pcr & 1) << 7 | 0x7E); af[7] = 0;
            adaptation = 8;
        }
        size_t room = TS - 4 - adaptation;
        size_t left = total - pos;
        if (left < room) {
            /* Stuff the last packet up to 188 bytes. */
            size_t stuffing = room - left;
            if (adaptation == 0) {
                af[0] = (uint8_t)(stuffing - 1);
                if (stuffing > 1)
                    af[1] = 0;
                memset(af + 2, 0xFF, stuffing > 2 ? stuffing - 2 : 0);
                adaptation = (int)stuffing;
            } else {
                memset(af + adaptation, 0xFF, stuffing);
                af[0] = (uint8_t)(af[0] + stuffing);
                adaptation += (int)stuffing;
            }
            room = left;
        }
        p[3] = (uint8_t)((adaptation ? 0x30 : 0x10) | (s->cc_video & 0x0F));
        s->cc_video = (s->cc_video + 1) & 0x0F;
        memcpy(p + 4, af, adaptation);
        memcpy(p + 4 + adaptation, pes + pos, room);
        pos += room;
        first = 0;
        put(s, p, TS);
    }
    free(pes);
}

static void write_playlist(segmenter *s, int ended)
{
    char name[600];
    snprintf(name, sizeof name, "%s.m3u8", s->base);
    int h = s->io.open(name, 1);
    if (h < 0)
        return;
    double longest = 1;
    for (int i = 0; i < s->count; i++)
        if (s->durations[i] > longest)
            longest = s->durations[i];
    char text[8192];
    int n = snprintf(text, sizeof text, "#EXTM3U\n#EXT-X-VERSION:3\n#EXT-X-TARGETDURATION:%d\n#EXT-X-MEDIA-SEQUENCE:%d\n",
                     (int)(longest + 0.999), s->count ? s->indexes[0] : 0);
    const char *slash = strrchr(s->base, '/');
    const char *file = slash ? slash + 1 : s->base;
    for (int i = 0; i < s->count && n < (int)sizeof text - 600; i++)
        n += snprintf(text + n, sizeof text - n, "#EXTINF:%.3f,\n%s_%d.ts\n", s->durations[i], file, s->indexes[i]);
    if (ended)
        n += snprintf(text + n, sizeof text - n, "#EXT-X-ENDLIST\n");
    s->io.write(h, (const uint8_t *)text, n);
    s->io.close(h);
}

static void close_segment(segmenter *s, int64_t end_ms)
{
    if (s->seg_handle < 0)
        return;
    flush(s);
    s->io.close(s->seg_handle);
    s->seg_handle = -1;
    if (s->count == s->window) {
        memmove(s->indexes, s->indexes + 1, sizeof(int) * (s->count - 1));
        memmove(s->durations, s->durations + 1, sizeof(double) * (s->count - 1));
        s->count--;
    }
    s->indexes[s->count] = s->seg_index;
    s->durations[s->count] = (end_ms - s->seg_start_ms) / 1000.0;
    s->count++;
    s->seg_index++;
}

static int open_segment(segmenter *s, int64_t start_ms)
{
    char name[600];
    snprintf(name, sizeof name, "%s_%d.ts", s->base, s->seg_index);
    s->seg_handle = s->io.open(name, 2);
    s->seg_start_ms = start_ms;
    if (s->seg_handle < 0)
        return 0;
    put_tables(s);
    return 1;
}

/* A segmenter writing <base>_<n>.ts and <base>.m3u8 (playlist_name without its .m3u8). */
void *testff_segmenter_open(const testff_fabric *io, const char *playlist_name, double target_seconds, int window)
{
    segmenter *s = calloc(1, sizeof *s);
    s->io = *io;
    snprintf(s->base, sizeof s->base, "%s", playlist_name);
    char *ext = strstr(s->base, ".m3u8");
    if (ext)
        *ext = 0;
    s->target = target_seconds > 0 ? target_seconds : 2;
    s->window = window > 0 && window <= MAX_WINDOW ? window : 5;
    s->seg_handle = -1;
    s->last_ms = -1;
    return s;
}

/* One access unit; frames before the first key frame are dropped. Returns 0 when an output failed. */
int testff_segmenter_write(void *handle, const uint8_t *au, int len, long long pts_ms, int is_key)
{
    segmenter *s = handle;
    if (s->seg_handle < 0 && !is_key)
        return 1;
    if (s->seg_handle >= 0 && is_key && (pts_ms - s->seg_start_ms) / 1000.0 >= s->target) {
        close_segment(s, pts_ms);
        write_playlist(s, 0);
    }
    if (s->seg_handle < 0 && !open_segment(s, pts_ms))
        return 0;
    put_pes(s, au, len, pts_ms, is_key);
    s->last_ms = pts_ms;
    return flush(s);
}

/* Ends the stream: the last segment is closed and the playlist gets its end tag. */
void testff_segmenter_close(void *handle)
{
    segmenter *s = handle;
    if (s->seg_handle >= 0) {
        close_segment(s, s->last_ms + 40);
        write_playlist(s, 1);
    }
    free(s->buf);
    free(s);
}

/*
 * Segments an H.264 Annex B file (25 frames per second) into the HLS output named by out_path: the self-test
 * of the wrapper. Returns the number of access units written, or -1 when the input cannot be read.
 */
int SetAnsiString(const testff_fabric *io, const char *in_path, const char *out_path)
{
    FILE *f = fopen(in_path, "rb");
    if (!f)
        return -1;
    fseek(f, 0, SEEK_END);
    long size = ftell(f);
    fseek(f, 0, SEEK_SET);
    uint8_t *data = malloc(size > 0 ? size : 1);
    size = (long)fread(data, 1, size, f);
    fclose(f);

    void *s = testff_segmenter_open(io, out_path, 2, 5);
    long au_start = -1;
    int seen_vcl = 0, au_key = 0, frames = 0;
    for (long i = 0; i + 3 < size; i++) {
        if (data[i] || data[i + 1] || data[i + 2] != 1)
            continue;
        long start = (i > 0 && data[i - 1] == 0) ? i - 1 : i;
        int type = data[i + 3] & 0x1F;
        int vcl = type == 1 || type == 5;
        /* A new access unit: a parameter set, SEI or delimiter after a slice, or a slice with first_mb_in_slice 0. */
        int first_mb_zero = i + 4 < size && (data[i + 4] & 0x80);
        if (seen_vcl && ((type >= 6 && type <= 9) || (vcl && first_mb_zero))) {
            testff_segmenter_write(s, data + au_start, (int)(start - au_start), frames * 40LL, au_key);
            frames++;
            au_start = start;
            seen_vcl = au_key = 0;
        }
        if (au_start < 0)
            au_start = start;
        if (vcl)
            seen_vcl = 1;
        if (type == 5)
            au_key = 1;
        i += 2;
    }
    if (au_start >= 0 && seen_vcl) {
        testff_segmenter_write(s, data + au_start, (int)(size - au_start), frames * 40LL, au_key);
        frames++;
    }
    free(data);
    testff_segmenter_close(s);
    return frames;
}
