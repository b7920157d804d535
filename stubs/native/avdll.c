/* Stand-in for the native video engine AvDLL.dll: only the entry points that the project's
 * [DllImport]s declare. There is no decoder. The licence check always refuses: AVInit returns a
 * null handle whatever it is given, and AVIsLicenseExpired reports an expired licence. Every
 * other call works on that null handle, so it does nothing and reports nothing loaded. */
#include <stddef.h>

typedef void (*av_callback)(int type, void *frame, int size_spec);
typedef void (*av_log_callback)(void *avc, int level, const char *msg);

static av_log_callback log_hook = NULL;

void *AVInit(const unsigned char *lic, int len, av_callback vid, av_callback aud, av_callback data,
             av_callback raw_data, av_callback annot, av_callback meta, av_callback frame_ready)
{
    return NULL;
}

char AVIsLicenseExpired(void) { return 1; }

av_log_callback AVLogHookInit(av_log_callback hook)
{
    av_log_callback old = log_hook;
    log_hook = hook;
    return old;
}

/* The marshaller frees a returned string, so only NULL or heap memory may be returned. */
const char *AVLogFileName(void) { return NULL; }

av_callback AVHookInit(void *avh, unsigned int type, av_callback hook) { return NULL; }
void AVDestroy(void *avh) {}
char AVLoad(void *avh, const char *url, int separate_klv_processor, int timeout) { return 0; }
char AVLoadFromPrior(void *avh, void *origin) { return 0; }
void AVRelease(void *avh, int type, void *frame) {}

void AVPlay(void *avh) {}
void AVStop(void *avh) {}
void AVPause(void *avh) {}
void AVContinue(void *avh) {}
long long AVSeek(void *avh, long long whereto, int precise) { return 0; }
double AVSlower(void *avh, char forward) { return 0.0; }
double AVFaster(void *avh, char forward) { return 0.0; }
void AVSetRate(void *avh, double rate) {}
double AVGetRate(void *avh) { return 0.0; }

int AVSetFrameWindow(void *avh, int x, int y, int w, int h, int out_w, int out_h) { return 0; }
void AVClearFrameWindow(void *avh) {}
int AVGetFrameWindowX(void *avh) { return 0; }
int AVGetFrameWindowY(void *avh) { return 0; }
int AVGetFrameWindowWidth(void *avh) { return 0; }
int AVGetFrameWindowHeight(void *avh) { return 0; }
int AVGetFrameWindowOutputWidth(void *avh) { return 0; }
int AVGetFrameWindowOutputHeight(void *avh) { return 0; }
void AVSetFrameSkip(void *avh, int frame_skip) {}
int AVGetFrameSkip(void *avh) { return 0; }
int AVGetFrameDropEnabled(void *avh) { return 0; }
void AVSetFrameDropEnabled(void *avh, int e) {}

void AVSetTrickplayEnabled(void *avh, int e) {}
char AVIsTrickplayEnabled(void *avh) { return 0; }
void AVSetTrickplayBufferSize(void *avh, long long size) {}
long long AVGetTrickplayBufferSize(void *avh) { return 0; }

int AVVideoWidth(void *avh) { return 0; }
int AVVideoHeight(void *avh) { return 0; }
int AVVideoBitsPerPixel(void *avh) { return 0; }
int AVVideoComponentsPerPixel(void *avh) { return 0; }
int AVAudioChannels(void *avh) { return 0; }
int AVAudioSampleRate(void *avh) { return 0; }
int AVAudioBitsPerSample(void *avh) { return 0; }
long long AVStartPosition(void *avh) { return 0; }
long long AVEndPosition(void *avh) { return 0; }
long long AVCurrentPosition(void *avh) { return 0; }
int AVTrackCount(void *avh) { return 0; }
int AVTrackType(void *avh, int track) { return -1; }
int AVState(void *avh) { return 1; /* PLAYBACK_UNLOADED */ }
char AVLoaded(void *avh) { return 0; }
char AVStopped(void *avh) { return 1; }
char AVPaused(void *avh) { return 0; }

void AVBeginSlice(void *avh, const char *dest) {}
void AVEndSlice(void *avh) {}
void AVSlice(void *avh, const char *dest, int start_time, int end_time) {}
void AVSnap(void *avh, const char *dest) {}

void AVSetBufferSize(void *avh, unsigned long long cap) {}
unsigned long long AVGetBufferSize(void *avh) { return 0; }
void AVSetBufferTime(void *avh, long long cap) {}
long long AVGetBufferTime(void *avh) { return 0; }
void *AVGetRGBPlane(void *avh) { return NULL; }

void AVHistoryAddFilter(void *avh, void *key, int len) {}
void AVHistoryRemoveFilter(void *avh, void *key, int len) {}
int AVHistoryContainsFilter(void *avh, void *key, int len) { return 0; }
int AVHistoryRemoveAll(void *avh) { return 0; }

void AVAcquireFrameLock(void *avh) {}
void AVReleaseFrameLock(void *avh) {}
/* No frame: the size cells are still written, because callers read them either way. */
void *AVGetFrame(void *avh, int *width, int *height)
{
    if (width) *width = 0;
    if (height) *height = 0;
    return NULL;
}

void *AVCreateAnnotation(void *avh, const unsigned char *data, int len, int x, int y) { return NULL; }
void AVDeleteAnnotation(void *avh, void *annot, int entirely) {}
void AVMoveAnnotation(void *avh, void *annot, int x, int y, int subsequent) {}
void AVModifyAnnotation(void *avh, void *annot, const unsigned char *data, int len, int subsequent) {}
