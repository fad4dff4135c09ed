/*
 * Stand-in for the IPP sound decoders that 066_Gardalor's AudioDecoders.cs and IppAacNative.cs import:
 * ippSpeechDecoder.dll (G.711 A/mu-law, G.726, G.729A, GSM-AMR; built with -DSPEECH), ippMP3Decoder.dll (MPEG audio;
 * built with -DMP3) and ippAACDecoder.dll (AAC, raw access units or ADTS, and RTP AAC after RFC 3640; built with -DAAC;
 * its encoders are not called and not here). Written from those imports over Debian's libavcodec: decoder_init makes a decoder (NULL when the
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

/* A decoder of the codec; extradata (may be NULL) is the stream's configuration. */
static audio_t *create(enum AVCodecID id, int sample_rate, int bits_per_coded_sample, int bit_rate,
                       const unsigned char *extradata, int extradata_size)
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
    if (extradata_size > 0) {
        a->ctx->extradata = av_mallocz(extradata_size + AV_INPUT_BUFFER_PADDING_SIZE);
        memcpy(a->ctx->extradata, extradata, extradata_size);
        a->ctx->extradata_size = extradata_size;
    }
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
    case G711A: return create(AV_CODEC_ID_PCM_ALAW, sample, 8, 0, NULL, 0);
    case G711U: return create(AV_CODEC_ID_PCM_MULAW, sample, 8, 0, NULL, 0);
    case G726: return create(bit_order == BigEndian ? AV_CODEC_ID_ADPCM_G726 : AV_CODEC_ID_ADPCM_G726LE, 8000, bits, bits * 8000, NULL, 0);
    case G729A: return create(AV_CODEC_ID_G729, 8000, 0, 8000, NULL, 0);
    case GSMAMR: return create(AV_CODEC_ID_AMR_NB, 8000, 0, 0, NULL, 0);
    default: return NULL;
    }
}

#endif

#if defined(SPEECH) || defined(AAC)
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
    return create(AV_CODEC_ID_MP3, 0, 0, 0, NULL, 0);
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

#ifdef AAC
/* Gardalor.Sound.AACFormat and AACSDPFields, as 066 lays them out. */
typedef struct { int profile; int samples_per_second; int channels; } aac_format_t;
typedef struct { int size_length; int index_length; int index_delta_length; } aac_sdp_t;

static const int aac_rates[] = { 96000, 88200, 64000, 48000, 44100, 32000, 24000, 22050, 16000, 12000, 11025, 8000, 7350 };

/* A decoder of the format's stream: its AudioSpecificConfig (object type, rate index, channels) as extradata. */
void *decoder_init(const aac_format_t *format)
{
    int index = 0, config;
    unsigned char extradata[2];
    if (!format || format->profile < 1 || format->profile > 4 || format->channels < 1 || format->channels > 7)
        return NULL;
    while (index < 13 && aac_rates[index] != format->samples_per_second)
        index++;
    if (index == 13)
        return NULL;
    config = (format->profile << 11) | (index << 7) | (format->channels << 3);
    extradata[0] = (unsigned char)(config >> 8);
    extradata[1] = (unsigned char)config;
    return create(AV_CODEC_ID_AAC, format->samples_per_second, 0, 0, extradata, 2);
}

/* The SDP's config (its first 16 bits: object type 5, rate index 4, channels 4) as a format. */
void decoder_config_to_format(aac_format_t *format, int config)
{
    int index = (config >> 7) & 15;
    format->profile = (config >> 11) & 31;
    format->samples_per_second = index < 13 ? aac_rates[index] : 0;
    format->channels = (config >> 3) & 15;
}

static unsigned bits_at(const unsigned char *data, int bit, int count)
{
    unsigned v = 0;
    while (count-- > 0) {
        v = (v << 1) | ((data[bit >> 3] >> (7 - (bit & 7))) & 1);
        bit++;
    }
    return v;
}

/* RFC 3640: the AU-headers-length (16 bits), the AU headers (size, then index or index delta), then the access
 * units. Gives the offset and the length of the access units. */
int decoder_parse_rtp(const unsigned char *data, int length, int *out_offset, int *out_size, const aac_sdp_t *sdp)
{
    int headers_bits, bit = 16, offset, total = 0, first = 1;
    if (!data || length < 2 || !sdp || sdp->size_length <= 0)
        return -1;
    headers_bits = (data[0] << 8) | data[1];
    offset = 2 + (headers_bits + 7) / 8;
    if (offset > length)
        return -1;
    while (bit + sdp->size_length <= 16 + headers_bits) {
        total += bits_at(data, bit, sdp->size_length);
        bit += sdp->size_length + (first ? sdp->index_length : sdp->index_delta_length);
        first = 0;
    }
    if (total == 0 || offset + total > length)
        return -1;
    *out_offset = offset;
    *out_size = total;
    return 0;
}

#endif
