/*
 * Stand-in for McLibav.dll, the native video decoder (a custom FFmpeg build) that 066_Gardalor's
 * IppDecoderNative / McLibavNative call. Written from those calls over Debian's libavcodec and libswscale:
 * a decoder per handle, one packet in (SetInputBuffer), one picture out (Decode), the picture read back as
 * it is (GetDecoderBackBufferUnsafe) or converted to the format and size set by SetOutFrameFormat
 * (FillOutBuffer). Codec ids and pixel formats are FFmpeg's own numbers. Return 0 = success; Decode returns 1
 * while the decoder holds its pictures back (no picture yet).
 */
#include <stdlib.h>
#include <string.h>
#include <libavcodec/avcodec.h>
#include <libavutil/imgutils.h>
#include <libswscale/swscale.h>

typedef struct {
    const AVCodec *codec;
    AVCodecContext *ctx;
    AVPacket *packet;
    AVFrame *frame;
    int has_picture;
    int out_format, out_width, out_height, sws_flags;
} decoder_t;

static decoder_t *get(void **handle) { return handle ? (decoder_t *)*handle : NULL; }

int CreateEX(void **handle, int codec_id)
{
    const AVCodec *codec = avcodec_find_decoder((enum AVCodecID)codec_id);
    decoder_t *d;
    if (!codec)
        return -1;
    d = calloc(1, sizeof(decoder_t));
    d->codec = codec;
    d->ctx = avcodec_alloc_context3(codec);
    d->packet = av_packet_alloc();
    d->frame = av_frame_alloc();
    d->out_format = AV_PIX_FMT_NONE;
    d->sws_flags = SWS_BILINEAR;
    *handle = d;
    return 0;
}

int Init(void **handle)
{
    decoder_t *d = get(handle);
    if (!d)
        return -1;
    if (avcodec_is_open(d->ctx))
        return 0;
    return avcodec_open2(d->ctx, d->codec, NULL) < 0 ? -1 : 0;
}

/* Codec configuration (e.g. SPS/PPS); all-zero data means "none". */
int SetExtradataBuffer(void **handle, const unsigned char *data, unsigned int size)
{
    decoder_t *d = get(handle);
    unsigned int i, any = 0;
    if (!d || avcodec_is_open(d->ctx))
        return d ? 0 : -1;
    for (i = 0; i < size; i++)
        any |= data[i];
    if (!any)
        return 0;
    d->ctx->extradata = av_mallocz(size + AV_INPUT_BUFFER_PADDING_SIZE);
    memcpy(d->ctx->extradata, data, size);
    d->ctx->extradata_size = (int)size;
    return 0;
}

int SetOutFrameFormat(void **handle, int sws_flags, int pixel_format, int width, int height)
{
    decoder_t *d = get(handle);
    if (!d || width <= 0 || height <= 0)
        return -1;
    d->sws_flags = sws_flags ? sws_flags : SWS_BILINEAR;
    d->out_format = pixel_format;
    d->out_width = width;
    d->out_height = height;
    return 0;
}

int SetInputBuffer(void **handle, const unsigned char *data, unsigned int size)
{
    decoder_t *d = get(handle);
    if (!d)
        return -1;
    av_packet_unref(d->packet);
    if (av_new_packet(d->packet, (int)size) < 0)
        return -1;
    memcpy(d->packet->data, data, size);
    return 0;
}

int Decode(void **handle)
{
    decoder_t *d = get(handle);
    int res;
    if (!d || Init(handle) != 0)
        return -1;
    res = avcodec_send_packet(d->ctx, d->packet);
    av_packet_unref(d->packet);
    if (res < 0)
        return -2;
    res = avcodec_receive_frame(d->ctx, d->frame);
    d->has_picture = 0;
    /* a decoder that holds pictures back (B-frames) keeps the packet: its picture comes with a later one */
    if (res == AVERROR(EAGAIN))
        return 1;
    if (res < 0)
        return -3;
    d->has_picture = 1;
    return 0;
}

int GetOriginalWidth(void **handle) { decoder_t *d = get(handle); return d && d->has_picture ? d->frame->width : 0; }
int GetOriginalHeight(void **handle) { decoder_t *d = get(handle); return d && d->has_picture ? d->frame->height : 0; }
int GetWidth(void **handle) { decoder_t *d = get(handle); return d && d->out_width > 0 ? d->out_width : GetOriginalWidth(handle); }
int GetHeight(void **handle) { decoder_t *d = get(handle); return d && d->out_height > 0 ? d->out_height : GetOriginalHeight(handle); }

int GetOutPixelFormat(void **handle)
{
    decoder_t *d = get(handle);
    if (!d)
        return AV_PIX_FMT_NONE;
    if (d->out_format != AV_PIX_FMT_NONE)
        return d->out_format;
    /* full-range JPEG YUV is reported as the plain planar format */
    return d->has_picture ? (d->frame->format == AV_PIX_FMT_YUVJ420P ? AV_PIX_FMT_YUV420P : d->frame->format) : AV_PIX_FMT_NONE;
}

int CalculateBufferSize(int pixel_format, int width, int height)
{
    return av_image_get_buffer_size((enum AVPixelFormat)pixel_format, width, height, 1);
}

int CalculatePlaneOffsetsAndStrides(unsigned char *buffer, int pixel_format, int width, int height, unsigned char **planes, int *strides)
{
    return av_image_fill_arrays(planes, strides, buffer, (enum AVPixelFormat)pixel_format, width, height, 1) < 0 ? -1 : 0;
}

int GetOutBufferSize(void **handle)
{
    decoder_t *d = get(handle);
    if (!d || !d->has_picture)
        return 0;
    return CalculateBufferSize(GetOutPixelFormat(handle), GetWidth(handle), GetHeight(handle));
}

int FillOutBuffer(void **handle, unsigned char *buffer, unsigned int size)
{
    decoder_t *d = get(handle);
    uint8_t *planes[4];
    int strides[4], format, width, height;
    struct SwsContext *sws;
    if (!d || !d->has_picture)
        return -1;
    format = GetOutPixelFormat(handle);
    width = GetWidth(handle);
    height = GetHeight(handle);
    if ((unsigned int)CalculateBufferSize(format, width, height) > size)
        return -1;
    if (av_image_fill_arrays(planes, strides, buffer, (enum AVPixelFormat)format, width, height, 1) < 0)
        return -1;
    sws = sws_getContext(d->frame->width, d->frame->height, (enum AVPixelFormat)d->frame->format,
                         width, height, (enum AVPixelFormat)format, d->sws_flags, NULL, NULL, NULL);
    if (!sws)
        return -1;
    sws_scale(sws, (const uint8_t *const *)d->frame->data, d->frame->linesize, 0, d->frame->height, planes, strides);
    sws_freeContext(sws);
    return 0;
}

int GetDecoderBackBufferUnsafe(void **handle, unsigned char **planes, int *strides, int *pixel_format, int *width, int *height)
{
    decoder_t *d = get(handle);
    int i;
    if (!d || !d->has_picture)
        return -1;
    for (i = 0; i < AV_NUM_DATA_POINTERS && i < 8; i++) {
        planes[i] = d->frame->data[i];
        strides[i] = d->frame->linesize[i];
    }
    *pixel_format = d->frame->format;
    *width = d->frame->width;
    *height = d->frame->height;
    return 0;
}

int GetPicInfo(void *handle) { decoder_t *d = (decoder_t *)handle; return d && d->has_picture; }

int FreeDecoder(void **handle)
{
    decoder_t *d = get(handle);
    if (!d)
        return -1;
    avcodec_free_context(&d->ctx);
    av_packet_free(&d->packet);
    av_frame_free(&d->frame);
    free(d);
    *handle = NULL;
    return 0;
}
