/*
 * Stand-in for the IPP sound decoders that 066_Gardalor's AudioDecoders.cs imports: ippSpeechDecoder.dll
 * (G.711 A/mu-law, G.726, G.729A, GSM-AMR; built with -DSPEECH) and ippMP3Decoder.dll (MPEG audio; built with
 * -DMP3). Written from those imports over Debian's libavcodec: decoder_init makes a decoder (NULL when the
 * format can't be decoded here, as G.722.1), decoder_getframe decodes one frame to 16-bit interleaved PCM held
 * by the decoder until the next call, decoder_finalize frees it. Return 0 = success.
 */
#include <stdlib.h>
#include <string.h>
#include <libavcodec/avcodec.h>

typedef struct {
    AVCodecContext *ctx;
    AVPacket *packet;
    AVFrame *frame;
    short *pcm;
    int pcm_capacity;
} audio_t;

static audio_t *create(enum AVCodecID id, int sample_rate, int bits_per_coded_sample, int bit_rate)
{
    const AVCodec *codec = avcodec_find_decoder(id);
    audio_t *a;
    if (!codec)
        return NULL;
    a = calloc(1, sizeof(audio_t));
    a->ctx = avcodec_alloc_context3(codec);
    a->ctx->sample_rate = sample_rate > 0 ? sample_rate : 8000;
    av_channel_layout_default(&a->ctx->ch_layout, 1);
    a->ctx->bits_per_coded_sample = bits_per_coded_sample;
    a->ctx->bit_rate = bit_rate;
    if (avcodec_open2(a->ctx, codec, NULL) < 0) {
        avcodec_free_context(&a->ctx);
        free(a);
        return NULL;
    }
    a->packet = av_packet_alloc();
    a->frame = av_frame_alloc();
    return a;
}

static float sample_at(const AVFrame *f, int format, int channel, int i)
{
    int channels = f->ch_layout.nb_channels;
    switch (format) {
    case AV_SAMPLE_FMT_S16: return ((const short *)f->data[0])[i * channels + channel] / 32768.0f;
    case AV_SAMPLE_FMT_S16P: return ((const short *)f->data[channel])[i] / 32768.0f;
    case AV_SAMPLE_FMT_FLT: return ((const float *)f->data[0])[i * channels + channel];
    case AV_SAMPLE_FMT_FLTP: return ((const float *)f->data[channel])[i];
    case AV_SAMPLE_FMT_S32: return ((const int *)f->data[0])[i * channels + channel] / 2147483648.0f;
    case AV_SAMPLE_FMT_S32P: return ((const int *)f->data[channel])[i] / 2147483648.0f;
    default: return 0;
    }
}

/* Decodes the packet; the samples of all frames it gives are appended to a->pcm. Returns the sample count or -1. */
static int decode(audio_t *a, const unsigned char *data, int length)
{
    int total = 0, res;
    if (!a || av_new_packet(a->packet, length) < 0)
        return -1;
    memcpy(a->packet->data, data, length);
    res = avcodec_send_packet(a->ctx, a->packet);
    av_packet_unref(a->packet);
    if (res < 0)
        return -1;
    while (avcodec_receive_frame(a->ctx, a->frame) == 0) {
        int channels = a->frame->ch_layout.nb_channels, n = a->frame->nb_samples * channels, i, c;
        if (total + n > a->pcm_capacity) {
            a->pcm_capacity = (total + n) * 2;
            a->pcm = realloc(a->pcm, a->pcm_capacity * sizeof(short));
        }
        for (i = 0; i < a->frame->nb_samples; i++)
            for (c = 0; c < channels; c++) {
                float v = sample_at(a->frame, a->frame->format, c, i) * 32768.0f;
                a->pcm[total + i * channels + c] = (short)(v > 32767 ? 32767 : v < -32768 ? -32768 : v);
            }
        total += n;
    }
    return total;
}

static void destroy(audio_t *a)
{
    avcodec_free_context(&a->ctx);
    av_packet_free(&a->packet);
    av_frame_free(&a->frame);
    free(a->pcm);
    free(a);
}

int decoder_finalize(void *handle)
{
    if (!handle)
        return -1;
    destroy((audio_t *)handle);
    return 0;
}

#ifdef SPEECH
enum { G711A, G711U, G7221, G726, G729A, GSMAMR };
enum { LittleEndian, BigEndian };

/* compression: G.726's bit rate in bit/s (16000 .. 40000), or its bits per sample (2 .. 5). */
void *decoder_init(int type, int sample, int compression, int bit_order)
{
    int bits = compression > 8 ? compression / 8000 : compression;
    switch (type) {
    case G711A: return create(AV_CODEC_ID_PCM_ALAW, sample, 8, 0);
    case G711U: return create(AV_CODEC_ID_PCM_MULAW, sample, 8, 0);
    case G726: return create(bit_order == BigEndian ? AV_CODEC_ID_ADPCM_G726 : AV_CODEC_ID_ADPCM_G726LE, 8000, bits, bits * 8000);
    case G729A: return create(AV_CODEC_ID_G729, 8000, 0, 8000);
    case GSMAMR: return create(AV_CODEC_ID_AMR_NB, 8000, 0, 0);
    default: return NULL;
    }
}

int decoder_getframe(void *handle, const unsigned char *data, int length, short **out, int *out_length)
{
    int n = decode((audio_t *)handle, data, length);
    if (n < 0)
        return -1;
    *out = ((audio_t *)handle)->pcm;
    *out_length = n * 2;
    return 0;
}
#endif

#ifdef MP3
void *decoder_init(void)
{
    return create(AV_CODEC_ID_MP3, 0, 0, 0);
}

int decoder_getframe(void *handle, const unsigned char *data, int length, short **out, int *out_length,
                     int *channels, int *bits_per_sample, int *frequency)
{
    audio_t *a = (audio_t *)handle;
    int n = decode(a, data, length);
    if (n < 0)
        return -1;
    *out = a->pcm;
    *out_length = n * 2;
    *channels = a->ctx->ch_layout.nb_channels;
    *bits_per_sample = 16;
    *frequency = a->ctx->sample_rate;
    return 0;
}
#endif
