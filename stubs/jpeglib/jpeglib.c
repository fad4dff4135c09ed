/* Stand-in for jpeglib.dll, the native JPEG decoder that 001_EvtaVel's DominationSession P/Invokes
 * (j_create, j_free, j_header, j_output), written from those calls over Debian's libjpeg (libjpeg62-turbo).
 * The caller's record (DomCx12DecompressStruct) is read by field order; its first field, cinfo, holds the
 * number of this library's decoder slot. j_output writes planar YUV 4:2:0 (Y, then U and V of
 * (width/2)x(height/2)); a grayscale picture gives its Y plane only, the size the caller reserves for it.
 * Brightness, contrast, gamma and the histogram are left as the caller's defaults ask (unchanged, none). */
#include <stdio.h>
#include <stdlib.h>
#include <string.h>
#include <setjmp.h>
#include <pthread.h>
#include <jpeglib.h>

enum { JcsUnknown, JcsGrayscale, JcsRgb, JcsYuvh2V2, JcsYuvh2V1, JcsIyuv };

typedef struct {
    int cinfo;
    unsigned char *input_buf;
    int datasize;
    unsigned char *output_buf;
    int image_width, image_height;
    int jpeg_color_space, out_color_space;
    double output_gamma;
    signed char brightness, contrast;
    int output_width, output_height;
    unsigned char smooth;
    int *gistogram;
    unsigned char *motionGraph;
} DecompressInfo;

typedef struct {
    struct jpeg_decompress_struct d;
    struct jpeg_error_mgr err;
    jmp_buf fail;
    int has_header;       /* j_header read a header that j_output has not decoded yet */
    unsigned char *rows;  /* two decoded rows, kept here so a failed decode frees them next time */
} Decoder;

#define SLOTS 4096
static Decoder *slots[SLOTS];
static pthread_mutex_t slots_lock = PTHREAD_MUTEX_INITIALIZER;

static void on_error(j_common_ptr c) { longjmp(((Decoder *)c->client_data)->fail, 1); }
static void on_message(j_common_ptr c) { (void)c; }

static Decoder *decoder_of(DecompressInfo *info)
{
    return info->cinfo > 0 && info->cinfo < SLOTS ? slots[info->cinfo] : NULL;
}

int j_create(DecompressInfo *info)
{
    Decoder *dec = calloc(1, sizeof *dec);
    int slot = -1;
    if (!dec) return -1;
    dec->d.err = jpeg_std_error(&dec->err);
    dec->err.error_exit = on_error;
    dec->err.output_message = on_message;
    dec->d.client_data = dec;
    if (setjmp(dec->fail)) { free(dec); return -1; }
    jpeg_create_decompress(&dec->d);
    pthread_mutex_lock(&slots_lock);
    for (int i = 1; i < SLOTS; i++) if (!slots[i]) { slots[i] = dec; slot = i; break; }
    pthread_mutex_unlock(&slots_lock);
    if (slot < 0) { jpeg_destroy_decompress(&dec->d); free(dec); return -1; }
    info->cinfo = slot;
    return 0;
}

int j_free(DecompressInfo *info)
{
    Decoder *dec = decoder_of(info);
    if (!dec) return -1;
    pthread_mutex_lock(&slots_lock);
    slots[info->cinfo] = NULL;
    pthread_mutex_unlock(&slots_lock);
    jpeg_destroy_decompress(&dec->d);
    free(dec->rows);
    free(dec);
    info->cinfo = 0;
    return 0;
}

int j_header(DecompressInfo *info)
{
    Decoder *dec = decoder_of(info);
    if (!dec || !info->input_buf || info->datasize <= 0) return -1;
    dec->has_header = 0;
    if (setjmp(dec->fail)) { jpeg_abort_decompress(&dec->d); return -1; }
    jpeg_abort_decompress(&dec->d);
    jpeg_mem_src(&dec->d, info->input_buf, (unsigned long)info->datasize);
    if (jpeg_read_header(&dec->d, TRUE) != JPEG_HEADER_OK) { jpeg_abort_decompress(&dec->d); return -1; }
    info->image_width = (int)dec->d.image_width;
    info->image_height = (int)dec->d.image_height;
    switch (dec->d.jpeg_color_space) {
    case JCS_GRAYSCALE: info->jpeg_color_space = JcsGrayscale; break;
    case JCS_RGB: info->jpeg_color_space = JcsRgb; break;
    case JCS_YCbCr: {
        jpeg_component_info *y = &dec->d.comp_info[0], *cb = &dec->d.comp_info[1];
        int h = y->h_samp_factor / cb->h_samp_factor, v = y->v_samp_factor / cb->v_samp_factor;
        info->jpeg_color_space = h == 2 && v == 2 ? JcsYuvh2V2 : h == 2 && v == 1 ? JcsYuvh2V1 : JcsUnknown;
        break;
    }
    default: info->jpeg_color_space = JcsUnknown; break;
    }
    dec->has_header = 1;
    return 0;
}

int j_output(DecompressInfo *info)
{
    Decoder *dec = decoder_of(info);
    if (!dec || !dec->has_header || !info->output_buf || info->out_color_space != JcsYuvh2V2) return -1;
    dec->has_header = 0;
    free(dec->rows);
    dec->rows = NULL;
    if (setjmp(dec->fail)) { jpeg_abort_decompress(&dec->d); return -1; }
    int gray = dec->d.jpeg_color_space == JCS_GRAYSCALE;
    dec->d.out_color_space = gray ? JCS_GRAYSCALE : JCS_YCbCr;
    jpeg_start_decompress(&dec->d);

    int w = (int)dec->d.output_width, h = (int)dec->d.output_height, cw = w / 2, ch = h / 2;
    int n = dec->d.output_components;
    unsigned char *yp = info->output_buf, *up = yp + (size_t)w * h, *vp = up + (size_t)cw * ch;
    unsigned char *rows = dec->rows = malloc((size_t)w * n * 2);
    if (!rows) { jpeg_abort_decompress(&dec->d); return -1; }
    for (int r = 0; r < h; r++) {
        unsigned char *row = rows + (size_t)(r & 1) * w * n;
        jpeg_read_scanlines(&dec->d, &row, 1);
        for (int x = 0; x < w; x++) yp[(size_t)r * w + x] = row[x * n];
        if (gray || !(r & 1) || r / 2 >= ch) continue;
        /* Each chroma sample is the mean of its 2x2 block (this row and the one above). */
        unsigned char *above = rows + (size_t)((r - 1) & 1) * w * n;
        for (int x = 0; x < cw; x++) {
            int i = 2 * x * n, j = i + n;
            up[(size_t)(r / 2) * cw + x] = (unsigned char)((above[i + 1] + above[j + 1] + row[i + 1] + row[j + 1] + 2) / 4);
            vp[(size_t)(r / 2) * cw + x] = (unsigned char)((above[i + 2] + above[j + 2] + row[i + 2] + row[j + 2] + 2) / 4);
        }
    }
    jpeg_finish_decompress(&dec->d);
    info->output_width = w;
    info->output_height = h;
    return 0;
}
