/* Stand-in for the native media engine altezo.dll: only the entry points that the project's
 * [DllImport]s declare. There is no demultiplexer, decoder or encoder. The licence check always
 * refuses: AlteZoInit returns non-zero whatever it is given. The library is therefore never
 * initialised, no processor, multiplexer or encoding can be made, and the calls that would need
 * one report failure. The structs below mirror the managed declarations in AlteZo field for
 * field. */
#include <stdint.h>
#include <stdlib.h>
#include <string.h>

typedef struct {
    void *data;
    int32_t data_len;
    int32_t width;
    int32_t height;
    int64_t timestamp_millis;
} VideoFrameData_s;

typedef struct {
    void *key;
    void *value;
    int32_t length;
    int32_t timestamp_millis;
} KLVData_s;

typedef struct {
    int32_t id;
    int32_t value_type;
    void *raw;
    int32_t raw_len;
    uint64_t value;
} DecodedMetadataItem_s;

typedef struct {
    void *opaque;
    int32_t (*dataSinkWrite)(void *buf, int32_t len, void *opaque);
} MultiplexerDataSink_C_s;

#define FAILED (-1)

int32_t AlteZoInit(const char *license, unsigned int len) { return 1; }

const char *MediaProcessor_getVersion(void) { return "altezo stand-in (no media engine)"; }

int32_t MediaProcessor_createFromFile(void **p, const char *file) { *p = NULL; return FAILED; }
int32_t MediaProcessor_createFromStream(void **p, const char *mcast_addr, int32_t port, unsigned int timeout,
                                        int32_t buffer_time, unsigned int max_byte_size, const char *tmp_dir,
                                        const char *local_addr) { *p = NULL; return FAILED; }
int32_t MediaProcessor_createFromRtsp(void **p, const char *addr, unsigned int timeout, int32_t buffer_time,
                                      unsigned int max_byte_size, const char *tmp_dir) { *p = NULL; return FAILED; }
int32_t MediaProcessor_createFromProcessor(void **p, void **source) { *p = NULL; return FAILED; }
void MediaProcessor_destroyProcessor(void *proc) {}

int32_t MediaProcessor_getTrackInfo(void *proc, void ***formats) { *formats = NULL; return 0; }
void MediaProcessor_setVideoConsumer(void *proc, int32_t track, const void *consumer) {}
void MediaProcessor_setKLVConsumer(void *proc, int32_t track, const void *consumer) {}
void MediaProcessor_setESDConsumer(void *proc, const void *consumer) {}
void MediaProcessor_setStatusUpdateConsumer(void *proc, const void *consumer) {}
void MediaProcessor_setMediaConsumer(void *proc, int32_t type, const void *consumer) {}
void MediaProcessor_setStreamingBufferDiscardEnabled(void *proc, int32_t enabled) {}
int32_t MediaProcessor_isStreamingBufferDiscardEnabled(void *proc) { return 0; }
void *MediaProcessor_getAnnotations(void *proc) { return NULL; }
int32_t MediaProcessor_getDuration(void *proc) { return 0; }
float MediaProcessor_getBitRate(void *proc) { return 0.0f; }
float MediaProcessor_getFrameRate(void *proc) { return 0.0f; }
int32_t MediaProcessor_isStreaming(void *proc) { return 0; }
void MediaProcessor_setRate(void *proc, float rate) {}
float MediaProcessor_getRate(void *proc) { return 0.0f; }
void MediaProcessor_setFrameDiscardEnabled(void *proc, int32_t discard) {}
int32_t MediaProcessor_getFrameDiscardEnabled(void *proc) { return 0; }
int32_t MediaProcessor_setTime(void *proc, int32_t millis) { return FAILED; }
int32_t MediaProcessor_getTime(void *proc) { return 0; }
void MediaProcessor_prefetch(void *proc) {}
void MediaProcessor_start(void *proc) {}
void MediaProcessor_stop(void *proc) {}
int32_t MediaProcessor_isProcessing(void *proc) { return 0; }
int32_t MediaProcessor_setStopTime(void *proc, int32_t millis) { return FAILED; }
int32_t MediaProcessor_extractCurrentFrame(void *proc, int32_t type, const char *filename) { return FAILED; }
int32_t MediaProcessor_extractMediaClip(void *proc, int32_t type, int32_t start, int32_t end,
                                        const char *filename) { return FAILED; }

/* A duplicate owns a copy of the pixel buffer until destroyDuplicateFrame frees it. */
VideoFrameData_s MediaProcessor_duplicateFrame(const VideoFrameData_s *f)
{
    VideoFrameData_s d = *f;
    d.data = NULL;
    if (f->data != NULL && f->data_len > 0 && (d.data = malloc((size_t)f->data_len)) != NULL)
        memcpy(d.data, f->data, (size_t)f->data_len);
    return d;
}
void MediaProcessor_destroyDuplicateFrame(VideoFrameData_s *f) { free(f->data); f->data = NULL; }

void *MediaMultiplexer_create(void) { return NULL; }
int32_t MediaMultiplexer_setNumTracks(void *mux, int32_t num_tracks) { return FAILED; }
void *MediaMultiplexer_setKLVTrack(void *mux, const void *fmt) { return NULL; }
void *MediaMultiplexer_setVideoTrack(void *mux, const void *infmt, const void *outfmt) { return NULL; }
int32_t MediaMultiplexer_setOutputSink(void *mux, const MultiplexerDataSink_C_s *sink) { return FAILED; }
int32_t MediaMultiplexer_open(void *mux) { return FAILED; }
int32_t MediaMultiplexer_destroy(void *mux) { return 0; }

int32_t MediaMetadataEncode_encodeKLV(KLVData_s *klv, const DecodedMetadataItem_s **items, int32_t n) { return FAILED; }
void MediaMetadataEncode_releaseEncodedKLVData(KLVData_s *klv) {}

void *MediaMetadataDecode_create(void) { return NULL; }
void MediaMetadataDecode_destroy(void *dec) {}
void MediaMetadataDecode_clear(void *dec) {}
int32_t MediaMetadataDecode_decode(void *dec, int32_t source_type, const void *src, DecodedMetadataItem_s ***decoded)
{
    *decoded = NULL;
    return 0;
}
DecodedMetadataItem_s *MediaMetadataDecode_get(void *dec, int32_t id) { return NULL; }
int32_t MediaMetadataDecode_getCurrentItems(void *dec, DecodedMetadataItem_s ***decoded) { *decoded = NULL; return 0; }
int32_t MediaMetadataDecode_decodeKLV(const KLVData_s *klv, DecodedMetadataItem_s **decoded) { *decoded = NULL; return 0; }
int32_t MediaMetadataDecode_decodeESD(const void *esd, DecodedMetadataItem_s ***decoded) { *decoded = NULL; return 0; }
/* Nothing is ever decoded here, so there is nothing to release. */
void MediaMetadataDecode_releaseDecodedMetadataItemArray(void *decoded) {}
void MediaMetadataDecode_releaseDecodedMetadataItemPointerArray(void *decoded) {}
