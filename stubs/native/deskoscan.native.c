/* Stand-in for the scanner's native library deskoscan.native.dll: simulates one Icon
   scanner ("icon" in STUB_DEVICES) with its state in this process. Not the maker's code.
   A device object is handed out whether or not the scanner is plugged; unplugged, it stays
   in the state Unplugged. The document is the box of the pixels that differ from the colour
   in the image's corner, the face the same inside the document.
   Settings: STUB_SCAN_IMAGE  image file (BMP/PNG) the scanner "sees" on a snapshot and as
                              calibration target (calibration and the clipped document and
                              face, given as JPEG, need a 24/32-bit BMP);
             STUB_SCAN_MRZ    text file: a document lies on the scanner while it exists, its
                              text is the document's MRZ;
             STUB_STATE_DIR   firmware and EEPROM outlive the process in <dir>/icon.state. */
#define _GNU_SOURCE
#include "common.h"
#include <pthread.h>
#include <unistd.h>
#include <time.h>
#include <errno.h>

enum { RES_SUCCESS, RES_FAIL, RES_NOT_IMPLEMENTED, RES_DEVICE_NOT_GOOD, RES_TIMEOUT, RES_IDLE, RES_PENDING, RES_INVALID };
enum { ST_GOOD, ST_PENDING, ST_UNPLUGGED, ST_CLOSED };
enum { EV_STATE = 1, EV_DOC = 2, EV_MRZ = 4, EV_SNAP = 8, EV_PROGRESS = 16, EV_SNAPDONE = 32, EV_MRZ_AUTO = 64, EV_MRZ_REQ = 128 };
enum { T_DEVICE = 0x5e01, T_DICT, T_ITER, T_ARGS };
#define DEV "icon"
#define PPM_FULL 27500 /* pixels per metre at full resolution (27.5 px/mm) */

typedef void (*LogHandler)(uint32_t level, const char *message);
typedef void (*ProximityHandler)(int threshold, int interval, int proximity, int lux);
typedef void (*DsmLogHandler)(const char *message);

typedef struct { int tag, n; char *k[64], *v[64]; } Dict;
typedef struct { int tag, i; Dict *d; } Iter;
typedef struct Handle {
    int tag, live, state, doc, busy, abort, proxActive, proxThreshold, proxInterval;
    uint32_t filter, format, scale, light[3], flags[3], positions[3];
    double shutter[3];
    ProximityHandler prox;
    DsmLogHandler dsm;
    struct Handle *next;
} Handle;
typedef struct Ev {
    int tag, step, steps, w[3], h[3], ppm;      /* [clipping]: full pane, document, face */
    uint32_t type, mask, state, present, result, light;
    char text[512];
    unsigned char *data[3];
    long size[3];
    Handle *dev;
    struct Ev *next;
} Ev;
typedef struct { int w, h; unsigned char *rgb; } Profile;

static pthread_mutex_t mu = PTHREAD_RECURSIVE_MUTEX_INITIALIZER_NP;
static pthread_cond_t cv = PTHREAD_COND_INITIALIZER;
static LogHandler logHandler;
static uint32_t logMaxLevel;
static __thread uint32_t lastResult;
static __thread char lastMessage[256];
static Handle *handles;
static Ev *qHead, *qTail, *delivered[64];
static int deliveredPos;
static char imageLog[1024];                /* folder of the image log; empty: off */
static unsigned char *clipped;             /* for Dev_GetClipDocument */
static char *offline;                      /* for Dev_GeometryCalibrateOfflineGet */
static int clippedSize;

/* the scanner's own state */
static struct {
    int loaded, sharpen, newCalibFormat;
    char fw[64], fwDate[64], fwTime[64];
    Dict props, runtime;
    int buzzer[6], led[5];
    struct { int used, len; unsigned char data[256]; } eeprom[16];
    unsigned char flash[65536], persistent[4096];
    struct { char name[64]; unsigned char *data; int size; } files[32];
    int fileCount, fileNext;
    uint16_t sensor[2][3][3][7];           /* [memory|flash][resolution][light][values] */
    Profile color[2][54];                  /* [memory|flash][res*18 + light*6 + col*3 + cfg] */
    char *geometry[2];
    int prepared;                          /* colour profile prepared for Dev_ColorMemoryToRgb24Get */
    unsigned char *jpeg;                   /* prepared for Dev_ColorFlashToJpegGet */
    unsigned long jpegSize;
} sc;

static void stub_log(uint32_t level, const char *message)
{
    if (logHandler && level <= logMaxLevel)
        logHandler(level, message);
}

static uint32_t ok(void) { lastResult = RES_SUCCESS; strcpy(lastMessage, "Success"); return 1; }
static uint32_t fail(uint32_t result, const char *message)
{
    lastResult = result;
    snprintf(lastMessage, sizeof(lastMessage), "%s", message);
    return 0;
}

uint32_t GetLastResultValue(void) { return lastResult; }
void GetLastResultMessage(char *message, int size) { if (message && size > 0) snprintf(message, size, "%s", lastMessage); }

void SetLogHandler(LogHandler handler)
{
    logHandler = handler;
    stub_log(4, "deskoscan stand-in: log handler set");
}

void SetLogMaxLevel(uint32_t level)
{
    logMaxLevel = level;
    stub_log(4, "deskoscan stand-in: log level set");
}

/* ---- dictionaries ---- */
static int dfind(Dict *d, const char *k) { for (int i = 0; i < d->n; i++) if (!strcmp(d->k[i], k)) return i; return -1; }
static void dput(Dict *d, const char *k, const char *v)
{
    int i = dfind(d, k);
    if (i < 0) { if (d->n == 64) return; i = d->n++; d->k[i] = strdup(k); } else free(d->v[i]);
    d->v[i] = strdup(v);
}

/* ---- scanner state: firmware and EEPROM come from the state file when there is one ---- */
static void eeprom_save(int key)
{
    char hex[520] = "-", name[16];
    for (int i = 0; sc.eeprom[key].used && i < sc.eeprom[key].len; i++) sprintf(hex + 2 * i, "%02x", sc.eeprom[key].data[i]);
    if (sc.eeprom[key].used && !sc.eeprom[key].len) strcpy(hex, "");
    sprintf(name, "Eeprom.%d", key);
    stub_state_set(DEV, name, hex);
}

static void load(void)
{
    static const char *defaults[3] = { "ICON-2000", "IC00000001", "\x00\x01\x00" };
    static const int defaultLen[3] = { 9, 10, 3 };
    char value[520], name[16];
    if (sc.loaded++) return;
    strcpy(sc.fw, "1.0"); strcpy(sc.fwDate, "2020-01-01"); strcpy(sc.fwTime, "00:00:00");
    stub_state_get(DEV, "FirmwareVersion", sc.fw, sizeof(sc.fw));
    stub_state_get(DEV, "FirmwareCompileDate", sc.fwDate, sizeof(sc.fwDate));
    stub_state_get(DEV, "FirmwareCompileTime", sc.fwTime, sizeof(sc.fwTime));
    for (int k = 0; k < 16; k++) {
        sprintf(name, "Eeprom.%d", k);
        if (stub_state_get(DEV, name, value, sizeof(value))) {
            sc.eeprom[k].used = value[0] != '-';
            sc.eeprom[k].len = strlen(value) / 2;
            for (int i = 0; i < sc.eeprom[k].len; i++) sscanf(value + 2 * i, "%2hhx", &sc.eeprom[k].data[i]);
        } else if (k < 3) {
            sc.eeprom[k].used = 1; sc.eeprom[k].len = defaultLen[k];
            memcpy(sc.eeprom[k].data, defaults[k], defaultLen[k]);
        }
    }
    memset(sc.flash, 0xff, sizeof(sc.flash));
    sc.props.tag = sc.runtime.tag = T_DICT;
    dput(&sc.runtime, "Module.FileVersion", "1.0");
    dput(&sc.runtime, "Module.CompileDate", __DATE__);
    dput(&sc.runtime, "Module.CompileTime", __TIME__);
}

static void refresh_props(void)
{
    char serial[257] = "";
    if (sc.eeprom[1].used) memcpy(serial, sc.eeprom[1].data, sc.eeprom[1].len), serial[sc.eeprom[1].len] = 0;
    dput(&sc.props, "Firmware.FirmwareVersion", sc.fw);
    dput(&sc.props, "Firmware.CompileDate", sc.fwDate);
    dput(&sc.props, "Firmware.CompileTime", sc.fwTime);
    dput(&sc.props, "Device.SerialNumber", serial);
}

/* ---- events ---- */
static Ev *ev_new(Handle *h, uint32_t type, uint32_t mask)
{
    Ev *e = calloc(1, sizeof(Ev));
    e->tag = T_ARGS; e->dev = h; e->type = type; e->mask = mask;
    return e;
}

static void ev_free(Ev *e) { if (e) { for (int c = 0; c < 3; c++) free(e->data[c]); free(e); } }

static void ev_post(Ev *e)
{
    if (!e->dev->live || !(e->dev->filter & e->mask)) { ev_free(e); return; }
    if (qTail) qTail->next = e; else qHead = e;
    qTail = e;
    pthread_cond_broadcast(&cv);
}

static void post_state(Handle *h, int state)
{
    Ev *e = ev_new(h, EV_STATE, EV_STATE);
    h->state = e->state = state;
    ev_post(e);
}

static void post_progress(Handle *h, int step, int steps, uint32_t result, const char *message)
{
    Ev *e = ev_new(h, EV_PROGRESS, EV_PROGRESS);
    e->step = step; e->steps = steps; e->result = result;
    snprintf(e->text, sizeof(e->text), "%s", message);
    ev_post(e);
}

static int read_mrz(char *out, size_t size)
{
    long n;
    unsigned char *data = stub_read_file(getenv("STUB_SCAN_MRZ"), &n);
    if (!data) return 0;
    while (n > 0 && (data[n - 1] == '\n' || data[n - 1] == '\r' || data[n - 1] == ' ')) n--;
    snprintf(out, size, "%.*s", (int)n, data);
    free(data);
    return 1;
}

/* the document sensor: a document lies on the scanner while the STUB_SCAN_MRZ file exists */
static void poll_sensor(void)
{
    const char *file = getenv("STUB_SCAN_MRZ");
    int present = file && access(file, R_OK) == 0;
    for (Handle *h = handles; h; h = h->next) {
        if (!h->live || h->state != ST_GOOD || h->doc == present) continue;
        Ev *e = ev_new(h, EV_DOC, EV_DOC);
        h->doc = e->present = present;
        ev_post(e);
        if (present) {
            e = ev_new(h, EV_MRZ, EV_MRZ | EV_MRZ_AUTO);
            read_mrz(e->text, sizeof(e->text));
            ev_post(e);
        }
        if (h->prox && h->proxActive) h->prox(h->proxThreshold, h->proxInterval, present ? 100 : 0, 0);
    }
}

uint32_t WaitForEvent(int timeoutMs, void **device, void **args)
{
    struct timespec until;
    Ev *e = NULL;
    clock_gettime(CLOCK_REALTIME, &until);
    until.tv_sec += timeoutMs / 1000; until.tv_nsec += (timeoutMs % 1000) * 1000000L;
    if (until.tv_nsec >= 1000000000L) until.tv_sec++, until.tv_nsec -= 1000000000L;
    pthread_mutex_lock(&mu);
    poll_sensor();
    for (;;) {
        while ((e = qHead) && (!e->dev->live || !(e->dev->filter & e->mask))) {
            qHead = e->next; if (!qHead) qTail = NULL; ev_free(e);
        }
        if (e || timeoutMs <= 0 || pthread_cond_timedwait(&cv, &mu, &until) == ETIMEDOUT) break;
    }
    if (e) {
        qHead = e->next; if (!qHead) qTail = NULL;
        ev_free(delivered[deliveredPos]);        /* args stay valid for the next 63 events */
        delivered[deliveredPos] = e; deliveredPos = (deliveredPos + 1) % 64;
    }
    pthread_mutex_unlock(&mu);
    *device = e ? e->dev : NULL;
    *args = e;
    if (!e && timeoutMs <= 0) usleep(1000);     /* callers poll with timeout 0 in a loop */
    return e ? e->type : 0;   /* MRZ events come as EV_MRZ whichever filter bit let them in */
}

uint32_t EventArgsGetDeviceState(Ev *e) { return e ? e->state : ST_UNPLUGGED; }
uint32_t EventArgsGetDocumentPresent(Ev *e) { return e ? e->present : 0; }
void EventArgsGetMrz(Ev *e, char *data, int size) { if (data && size > 0) snprintf(data, size, "%s", e ? e->text : ""); }
void EventArgsGetProgressMessage(Ev *e, char *data, int size) { if (data && size > 0) snprintf(data, size, "%s", e ? e->text : ""); }
void EventArgsGetProgress(Ev *e, int *step, int *steps, uint32_t *result)
{
    *step = e ? e->step : 0; *steps = e ? e->steps : 0; *result = e ? e->result : RES_FAIL;
}
uint32_t EventArgsGetScanResult(Ev *e) { return e ? e->result : RES_FAIL; }
uint32_t EventArgsGetScanLight(Ev *e) { return e ? e->light : 0; }
uint32_t EventArgsGetScanFormat(Ev *e) { return e ? e->light : 0; }
void EventArgsGetScanResolution(Ev *e, int *x, int *y) { *x = *y = e ? e->ppm : 0; }
static int has(Ev *e, uint32_t clip) { return e && clip < 3 && e->data[clip]; }
void EventArgsGetScanDimensions(Ev *e, int *w, int *h) { *w = e ? e->w[0] : 0; *h = e ? e->h[0] : 0; }
void EventArgsGetClippedScanDimensions(Ev *e, uint32_t clip, int *w, int *h) { *w = has(e, clip) ? e->w[clip] : 0; *h = has(e, clip) ? e->h[clip] : 0; }
void EventArgsGetClippedScanMillimeters(Ev *e, uint32_t clip, double *w, double *h)
{
    *w = has(e, clip) && e->ppm ? e->w[clip] * 1000.0 / e->ppm : 0;
    *h = has(e, clip) && e->ppm ? e->h[clip] * 1000.0 / e->ppm : 0;
}
uint32_t EventArgsGetClippedScanShape(Ev *e, uint32_t clip) { return clip && has(e, clip) ? 9999 : 0; }   /* the stand-in tells no ID format */
int EventArgsGetClippedScanDataSize(Ev *e, uint32_t clip) { return has(e, clip) ? (int)e->size[clip] : 0; }
uint32_t EventArgsGetClippedScanData(Ev *e, uint32_t clip, void *data, int size)
{
    if (!has(e, clip) || size < e->size[clip]) return fail(RES_INVALID, "no such image or buffer too small");
    memcpy(data, e->data[clip], e->size[clip]);
    return ok();
}
uint32_t EventArgsGetScanDocumentIsClipped(Ev *e) { return has(e, 1); }
double EventArgsGetScanMotion(Ev *e) { return 0.0; }
uint32_t EventArgsGetScanUvReaction(Ev *e) { return 0; }
uint32_t EventArgsGetScanUvReactionForTest(Ev *e, uint32_t test) { return 0; }
int EventArgsGetScanHasInfraredInk(Ev *e) { return 0; }
int EventArgsGetBarcodesCount(Ev *e) { return 0; }   /* the stand-in reads no barcodes */
int EventArgsGetBarcodeSize(Ev *e, int index) { return 0; }
void EventArgsGetBarcode(Ev *e, int index, unsigned char *data, int size) { fail(RES_INVALID, "no such barcode"); }

/* ---- objects and devices ---- */
void ObjectFree(void *obj)
{
    int *tag = obj;
    if (!obj) return;
    pthread_mutex_lock(&mu);
    if (*tag == T_DEVICE) ((Handle *)obj)->live = 0;   /* kept: the wrapper may ask again */
    else if (*tag == T_ITER) { *tag = 0; free(obj); }
    pthread_mutex_unlock(&mu);                        /* dictionaries and event args are owned here */
}

static Handle *live(Handle *h)
{
    if (!h || h->tag != T_DEVICE || !h->live) { fail(RES_INVALID, "invalid device"); return NULL; }
    return h;
}

static Handle *good(Handle *h)
{
    if (!live(h)) return NULL;
    if (h->state != ST_GOOD) { fail(RES_DEVICE_NOT_GOOD, "device is not open"); return NULL; }
    return h;
}

void *NewDevice(const char *identifier)
{
    Handle *h = NULL;
    pthread_mutex_lock(&mu);
    load();
    refresh_props();
    if (identifier && strcmp(identifier, sc.props.v[dfind(&sc.props, "Device.SerialNumber")]))
        fail(RES_INVALID, "no scanner with this identifier");
    else {
        h = calloc(1, sizeof(Handle));
        h->tag = T_DEVICE; h->live = 1; h->state = stub_plugged(DEV) ? ST_CLOSED : ST_UNPLUGGED; h->format = 1;
        for (int l = 0; l < 3; l++) h->shutter[l] = 1.0;
        h->next = handles; handles = h;
        ok();
    }
    pthread_mutex_unlock(&mu);
    return h;
}

uint32_t DeviceIsPlugged(Handle *h) { return stub_plugged(DEV); }
uint32_t DeviceGetState(Handle *h) { return !h ? ST_UNPLUGGED : h->live ? (uint32_t)h->state : ST_CLOSED; }
void DeviceSetEventFilter(Handle *h, uint32_t filter) { if (h) h->filter = filter; }
void *GetProperties(void)
{
    pthread_mutex_lock(&mu);
    load();
    pthread_mutex_unlock(&mu);
    return &sc.runtime;
}
void *DeviceGetProperties(Handle *h)
{
    if (!live(h)) return NULL;
    pthread_mutex_lock(&mu);
    refresh_props();
    pthread_mutex_unlock(&mu);
    return &sc.props;
}

void DeviceOpen(Handle *h)
{
    char message[128];
    if (!live(h)) return;
    pthread_mutex_lock(&mu);
    if (!stub_plugged(DEV))
        post_state(h, ST_UNPLUGGED);
    else if (h->state != ST_GOOD && h->state != ST_PENDING) {
        h->doc = 0;
        post_state(h, ST_PENDING);
        post_state(h, ST_GOOD);
        snprintf(message, sizeof(message), "Icon scanner opened, firmware %s", sc.fw);
        stub_log(4, message);
        if (h->dsm) h->dsm(message);
    }
    pthread_mutex_unlock(&mu);
}

void DeviceClose(Handle *h)   /* no logging here: the wrapper's finalizers close at exit */
{
    if (!h || h->tag != T_DEVICE || !h->live) return;
    pthread_mutex_lock(&mu);
    h->doc = 0;
    post_state(h, ST_UNPLUGGED);
    pthread_mutex_unlock(&mu);
}

uint32_t DeviceReboot(Handle *h)
{
    if (!live(h)) return 0;
    if (h->state != ST_GOOD && h->state != ST_PENDING) return fail(RES_DEVICE_NOT_GOOD, "device is not open");
    pthread_mutex_lock(&mu);
    stub_log(4, "Icon scanner reboots");
    post_state(h, ST_UNPLUGGED);
    post_state(h, ST_PENDING);
    post_state(h, ST_GOOD);
    if (h->dsm) h->dsm("Icon scanner rebooted");
    pthread_mutex_unlock(&mu);
    return ok();
}

/* ---- dictionaries and iterators ---- */
static Dict *dict(Dict *d) { return d && d->tag == T_DICT ? d : NULL; }
int DictionaryGetSize(Dict *d, const char *key)
{
    int i = dict(d) && key ? dfind(d, key) : -1;
    if (i < 0) return fail(RES_INVALID, "no such key");
    ok();
    return strlen(d->v[i]) + 1;
}
uint32_t DictionaryGet(Dict *d, const char *key, char *value, int size)
{
    int i = dict(d) && key ? dfind(d, key) : -1;
    if (i < 0) return fail(RES_INVALID, "no such key");
    if (size < (int)strlen(d->v[i]) + 1) return fail(RES_INVALID, "buffer too small");
    strcpy(value, d->v[i]);
    return ok();
}
uint32_t DictionarySet(Dict *d, const char *key, const char *value)
{
    if (!dict(d) || !key || !value) return fail(RES_INVALID, "invalid argument");
    if (d == &sc.props && (!strncmp(key, "Firmware.", 9) || !strncmp(key, "Device.", 7)))
        return fail(RES_INVALID, "read-only property");
    pthread_mutex_lock(&mu);
    dput(d, key, value);
    pthread_mutex_unlock(&mu);
    return ok();
}
void *DictionaryNewIterator(Dict *d)
{
    Iter *it;
    if (!dict(d)) { fail(RES_INVALID, "invalid dictionary"); return NULL; }
    it = calloc(1, sizeof(Iter));
    it->tag = T_ITER; it->d = d;
    return it;
}
uint32_t IteratorIsGood(Iter *it) { return it && it->i < it->d->n; }
uint32_t IteratorIncrement(Iter **it) { if (!IteratorIsGood(*it)) return 0; (*it)->i++; return IteratorIsGood(*it); }
uint32_t IteratorGetKey(Iter *it, char *key, int size)
{
    if (!IteratorIsGood(it)) return fail(RES_INVALID, "iterator at end");
    snprintf(key, size, "%s", it->d->k[it->i]);
    return ok();
}
int IteratorGetValueSize(Iter *it) { return IteratorIsGood(it) ? (int)strlen(it->d->v[it->i]) + 1 : 0; }
uint32_t IteratorGetValue(Iter *it, char *value, int size)
{
    if (!IteratorIsGood(it)) return fail(RES_INVALID, "iterator at end");
    snprintf(value, size, "%s", it->d->v[it->i]);
    return ok();
}

/* ---- feedback: what is set is read back and performed ---- */
static uint32_t set_value(Handle *h, int *slot, int value, int lo, int hi)
{
    if (!live(h)) return 0;
    if (value < lo || value > hi) return fail(RES_INVALID, "value out of range");
    *slot = value;
    return ok();
}
#define FEEDBACK(Name, arr, i, lo, hi) \
    uint32_t Device##Name##Set##i(Handle *h, int v) { return set_value(h, &sc.arr, v, lo, hi); } \
    int Device##Name##Get##i(Handle *h) { return live(h) ? sc.arr : 0; }
FEEDBACK(Buzzer, buzzer[0], Volume, 0, 100)
FEEDBACK(Buzzer, buzzer[1], Frequency, 0, 20000)
FEEDBACK(Buzzer, buzzer[2], Duration, 0, 60000)
FEEDBACK(Buzzer, buzzer[3], HighTime, 0, 60000)
FEEDBACK(Buzzer, buzzer[4], LowTime, 0, 60000)
FEEDBACK(Buzzer, buzzer[5], DutyCycle, 0, 100)
FEEDBACK(Led, led[0], Color, 0, 7)
FEEDBACK(Led, led[1], Duration, 0, 60000)
FEEDBACK(Led, led[2], HighTime, 0, 60000)
FEEDBACK(Led, led[3], LowTime, 0, 60000)
FEEDBACK(Led, led[4], Usage, 0, 1)
uint32_t DeviceBuzzerReset(Handle *h) { if (!live(h)) return 0; memset(sc.buzzer, 0, sizeof(sc.buzzer)); return ok(); }
uint32_t DeviceLedReset(Handle *h) { if (!live(h)) return 0; memset(sc.led, 0, sizeof(sc.led)); return ok(); }
uint32_t DeviceFeedbackPerform(Handle *h, uint32_t flags)
{
    char message[160];
    if (!good(h)) return 0;
    if (flags & 1) {
        snprintf(message, sizeof(message), "LED: colour %d, %d ms, high %d ms, low %d ms, usage %d", sc.led[0], sc.led[1], sc.led[2], sc.led[3], sc.led[4]);
        stub_log(4, message);
    }
    if (flags & 2) {
        snprintf(message, sizeof(message), "buzzer: volume %d, %d Hz, %d ms, high %d ms, low %d ms, duty %d%%", sc.buzzer[0], sc.buzzer[1], sc.buzzer[2], sc.buzzer[3], sc.buzzer[4], sc.buzzer[5]);
        stub_log(4, message);
    }
    return ok();
}
uint32_t DeviceBuzzerPerform(Handle *h) { return DeviceFeedbackPerform(h, 2); }
uint32_t DeviceLedPerform(Handle *h) { return DeviceFeedbackPerform(h, 1); }

/* ---- snapshots: the image is the STUB_SCAN_IMAGE file ---- */
static int rd32(const unsigned char *p) { return p[0] | p[1] << 8 | p[2] << 16 | (uint32_t)p[3] << 24; }
static int rd32be(const unsigned char *p) { return p[3] | p[2] << 8 | p[1] << 16 | (uint32_t)p[0] << 24; }
static void image_size(const unsigned char *d, long n, int *w, int *h)
{
    *w = *h = 0;
    if (n > 26 && d[0] == 'B' && d[1] == 'M') *w = rd32(d + 18), *h = abs(rd32(d + 22));
    else if (n > 24 && !memcmp(d, "\x89PNG", 4)) *w = rd32be(d + 16), *h = rd32be(d + 20);
}

static unsigned char *bmp_rgb(const unsigned char *d, long n, int *w, int *h)   /* 24/32-bit BMP to RGB; else NULL */
{
    unsigned char *rgb = NULL;
    if (d && n > 54 && d[0] == 'B' && d[1] == 'M') {
        int off = rd32(d + 10), bpp = d[28], height = rd32(d + 22), stride;
        *w = rd32(d + 18); *h = abs(height);
        stride = (*w * (bpp / 8) + 3) & ~3;
        if ((bpp == 24 || bpp == 32) && *w > 0 && off + (long)stride * *h <= n) {
            rgb = malloc((size_t)*w * *h * 3);
            for (int y = 0; y < *h; y++)
                for (int x = 0; x < *w; x++) {
                    const unsigned char *s = d + off + (long)(height > 0 ? *h - 1 - y : y) * stride + x * (bpp / 8);
                    unsigned char *t = rgb + ((long)y * *w + x) * 3;
                    t[0] = s[2]; t[1] = s[1]; t[2] = s[0];
                }
        }
    }
    return rgb;
}

/* box = left, top, right, bottom (exclusive) of the pixels in x0..x1, y0..y1 that differ from the colour at x0, y0 */
static int find_box(const unsigned char *rgb, int w, int x0, int y0, int x1, int y1, int box[4])
{
    const unsigned char *bg = rgb + ((long)y0 * w + x0) * 3;
    box[0] = x1; box[1] = y1; box[2] = x0; box[3] = y0;
    for (int y = y0; y < y1; y++)
        for (int x = x0; x < x1; x++) {
            const unsigned char *p = rgb + ((long)y * w + x) * 3;
            if (abs(p[0] - bg[0]) + abs(p[1] - bg[1]) + abs(p[2] - bg[2]) > 48) {
                if (x < box[0]) box[0] = x;
                if (x >= box[2]) box[2] = x + 1;
                if (y < box[1]) box[1] = y;
                if (y >= box[3]) box[3] = y + 1;
            }
        }
    return box[2] > box[0];
}
static unsigned char *crop(const unsigned char *rgb, int w, const int box[4])
{
    int cw = box[2] - box[0];
    unsigned char *out = malloc((size_t)cw * (box[3] - box[1]) * 3);
    for (int y = box[1]; y < box[3]; y++)
        memcpy(out + (long)(y - box[1]) * cw * 3, rgb + ((long)y * w + box[0]) * 3, (size_t)cw * 3);
    return out;
}
static void clip_event(Ev *e, int clip, const unsigned char *rgb, int w, const int box[4])
{
    unsigned char *part = crop(rgb, w, box);
    unsigned long n;
    e->w[clip] = box[2] - box[0]; e->h[clip] = box[3] - box[1];
    stub_jpeg_encode(part, e->w[clip], e->h[clip], e->w[clip] * 3, JCS_RGB, 90, &e->data[clip], &n);
    e->size[clip] = n;
    free(part);
}
static int image_ok(const void *rgb, int w, int h) { return rgb && w > 0 && h > 0 ? 1 : (int)fail(RES_INVALID, "invalid image"); }

static int light_ok(uint32_t light) { return light < 3 ? 1 : (int)fail(RES_INVALID, "no such light"); }
uint32_t DeviceSnapshotReset(Handle *h)
{
    if (!live(h)) return 0;
    for (int l = 0; l < 3; l++) h->light[l] = h->flags[l] = 0, h->shutter[l] = 1.0;
    h->scale = 0;
    return ok();
}
uint32_t DeviceSnapshotSetFormat(Handle *h, uint32_t format)
{
    if (!live(h)) return 0;
    if (format > 4) return fail(RES_INVALID, "no such image format");
    h->format = format;
    return ok();
}
uint32_t DeviceSnapshotSetScale(Handle *h, uint32_t scale)
{
    if (!live(h)) return 0;
    if (scale > 2) return fail(RES_INVALID, "no such resolution");
    h->scale = scale;
    return ok();
}
uint32_t DeviceSnapshotSetJpegQuality(Handle *h, int quality) { return live(h) && quality >= 0 && quality <= 100 ? ok() : fail(RES_INVALID, "quality out of range"); }
uint32_t DeviceSnapshotSetLight(Handle *h, uint32_t light, uint32_t enable) { if (!live(h) || !light_ok(light)) return 0; h->light[light] = enable != 0; return ok(); }
uint32_t DeviceSnapshotSetLightFlags(Handle *h, uint32_t light, uint32_t flags) { if (!live(h) || !light_ok(light)) return 0; h->flags[light] = flags; return ok(); }
uint32_t DeviceSnapshotGetLightFlags(Handle *h, uint32_t light) { return live(h) && light_ok(light) ? h->flags[light] : 0; }
uint32_t DeviceSnapshotSetLightShutterWidthFactor(Handle *h, uint32_t light, double f) { if (!live(h) || !light_ok(light)) return 0; h->shutter[light] = f; return ok(); }
double DeviceSnapshotGetLightShutterWidthFactor(Handle *h, uint32_t light) { return live(h) && light_ok(light) ? h->shutter[light] : 0; }
uint32_t Dev_SnapshotSetLightPositions(Handle *h, int light, uint32_t positions)
{
    if (!live(h) || !light_ok(light)) return 0;
    if (positions > 15) return fail(RES_INVALID, "no such light position");
    h->positions[light] = positions;
    return ok();
}

uint32_t DeviceSnapshotRequest(Handle *h)
{
    static const char *lightNames[3] = { "infrared", "visible", "ultraviolet" };
    static int logged;
    long size;
    unsigned char *image, *rgb;
    int w, ht, lights = 0, doc[4], face[4], found;
    char message[160], path[1100];
    FILE *f;
    if (!good(h)) return 0;
    for (int l = 0; l < 3; l++) lights += h->light[l];
    if (!lights) return fail(RES_INVALID, "no light enabled");
    if (!(image = stub_read_file(getenv("STUB_SCAN_IMAGE"), &size)))
        return fail(RES_FAIL, "no image: STUB_SCAN_IMAGE names no readable file");
    image_size(image, size, &w, &ht);
    rgb = bmp_rgb(image, size, &w, &ht);
    found = rgb && find_box(rgb, w, 0, 0, w, ht, doc);
    pthread_mutex_lock(&mu);
    for (int l = 0; l < 3; l++) {
        if (!h->light[l]) continue;
        Ev *e = ev_new(h, EV_SNAP, EV_SNAP);
        e->light = l; e->w[0] = w; e->h[0] = ht; e->ppm = PPM_FULL >> h->scale; e->size[0] = size;
        e->data[0] = malloc(size);
        memcpy(e->data[0], image, size);
        if (found && (h->flags[l] & 2)) clip_event(e, 1, rgb, w, doc);             /* ScanFlags.DocumentClipping */
        if (found && (h->flags[l] & 16) && find_box(rgb, w, doc[0], doc[1], doc[2], doc[3], face))
            clip_event(e, 2, rgb, w, face);                                          /* ScanFlags.FaceClipping */
        if (*imageLog) {
            snprintf(path, sizeof(path), "%s/snapshot-%d-%s.%s", imageLog, ++logged, lightNames[l], image[0] == 'B' ? "bmp" : "png");
            if ((f = fopen(path, "wb"))) fwrite(image, 1, size, f), fclose(f);
        }
        ev_post(e);
    }
    ev_post(ev_new(h, EV_SNAPDONE, EV_SNAP));   /* under the snapshot filter bit */
    snprintf(message, sizeof(message), "snapshot taken: %d light(s), %dx%d px", lights, w, ht);
    stub_log(4, message);
    pthread_mutex_unlock(&mu);
    free(rgb);
    free(image);
    return ok();
}

uint32_t Dev_ImageLogEnable(const char *folder)
{
    if (!folder || access(folder, W_OK)) return fail(RES_INVALID, "image log: no writable folder");
    snprintf(imageLog, sizeof(imageLog), "%s", folder);
    return ok();
}
uint32_t Dev_ImageLogDisable(void) { imageLog[0] = 0; return ok(); }

/* clipping and OCR on an image of the PC (RGB, 3 bytes a pixel) */
uint32_t Dev_FindClipDocument(const unsigned char *rgb, int w, int h, int ppmx, int ppmy, int subsampling, uint32_t inverted)
{
    int box[4];
    if (!image_ok(rgb, w, h)) return 0;
    return find_box(rgb, w, 0, 0, w, h, box) ? ok() : fail(RES_FAIL, "no document found");
}
uint32_t Dev_PerformClipDocument(const unsigned char *rgb, int w, int h, int *cw, int *ch, int *size)
{
    int box[4];
    *cw = *ch = *size = 0;
    if (!image_ok(rgb, w, h)) return 0;
    free(clipped);
    clipped = NULL;
    if (find_box(rgb, w, 0, 0, w, h, box)) {
        clipped = crop(rgb, w, box);
        *cw = box[2] - box[0]; *ch = box[3] - box[1]; *size = *cw * *ch * 3;
    }
    clippedSize = *size;
    return ok();
}
static uint32_t get_prepared(const void *data, unsigned long n, void *buf, unsigned long size)
{
    if (!data || size < n) return fail(RES_INVALID, "nothing prepared or buffer too small");
    memcpy(buf, data, n);
    return ok();
}
uint32_t Dev_GetClipDocument(void *buf, int size) { return get_prepared(clipped, clippedSize, buf, size); }
uint32_t Dev_OcrOnMrz(const unsigned char *rgb, int w, int h, int ppmx, int ppmy, int subsampling, uint32_t inverted, char *out, int outSize, int *angle)
{
    int box[4];
    *angle = 0;
    if (!image_ok(rgb, w, h) || !out || outSize <= 0) return fail(RES_INVALID, "invalid image or buffer");
    if (!find_box(rgb, w, 0, 0, w, h, box)) return fail(RES_FAIL, "no document in the image");
    return read_mrz(out, outSize) ? ok() : fail(RES_FAIL, "no MRZ: no document lies on the scanner");
}

uint32_t DeviceRequestMrz(Handle *h)
{
    Ev *e;
    if (!good(h)) return 0;
    pthread_mutex_lock(&mu);
    if (!h->doc) { pthread_mutex_unlock(&mu); return fail(RES_FAIL, "no document on the scanner"); }
    e = ev_new(h, EV_MRZ, EV_MRZ | EV_MRZ_REQ);
    read_mrz(e->text, sizeof(e->text));
    ev_post(e);
    pthread_mutex_unlock(&mu);
    return ok();
}

/* ---- firmware: the version reported afterwards is the one of the image sent ---- */
typedef struct { Handle *h; unsigned char *data; long size; } Update;
static void *update_worker(void *arg)
{
    Update *u = arg;
    char version[64] = "", date[64] = "", time_[64] = "", message[160];
    const int steps = 10;
    int valid = stub_find_value(u->data, u->size, "FirmwareVersion", version, sizeof(version))
        && version[0] >= '0' && version[0] <= '9' && strchr(version, '.');
    pthread_mutex_lock(&mu);
    if (!valid) u->h->busy = 0;   /* the update is over once its last progress is posted */
    post_progress(u->h, 1, steps, valid ? RES_PENDING : RES_FAIL,
                  valid ? "Checking firmware image" : "Firmware image not recognised (no FirmwareVersion=major.minor)");
    pthread_mutex_unlock(&mu);
    for (int step = 2; valid && step <= steps; step++) {
        usleep(20000);
        pthread_mutex_lock(&mu);
        if (u->h->abort) {
            u->h->busy = 0;
            post_progress(u->h, step, steps, RES_FAIL, "Firmware update aborted");
            valid = 0;
        } else if (step < steps) {
            snprintf(message, sizeof(message), "Writing firmware %ld bytes, block %d of %d", u->size, step - 1, steps - 2);
            post_progress(u->h, step, steps, RES_PENDING, message);
        } else {
            stub_find_value(u->data, u->size, "CompileDate", date, sizeof(date));
            stub_find_value(u->data, u->size, "CompileTime", time_, sizeof(time_));
            strcpy(sc.fw, version); strcpy(sc.fwDate, date); strcpy(sc.fwTime, time_);
            stub_state_set(DEV, "FirmwareVersion", version);
            stub_state_set(DEV, "FirmwareCompileDate", date);
            stub_state_set(DEV, "FirmwareCompileTime", time_);
            snprintf(message, sizeof(message), "Firmware %s installed", version);
            stub_log(4, message);
            u->h->busy = 0;
            post_progress(u->h, step, steps, RES_SUCCESS, message);
        }
        pthread_mutex_unlock(&mu);
    }
    free(u->data);
    free(u);
    return NULL;
}

uint32_t DeviceUpdateFirmware(Handle *h, const void *data, int size, void *context)
{
    pthread_t thread;
    Update *u;
    if (!good(h)) return 0;
    if (size < 0 || (size && !data)) return fail(RES_INVALID, "invalid firmware data");
    pthread_mutex_lock(&mu);
    if (h->busy) { pthread_mutex_unlock(&mu); return fail(RES_FAIL, "an update is already running"); }
    h->busy = 1; h->abort = 0;
    u = malloc(sizeof(Update));
    u->h = h; u->size = size; u->data = malloc(size + 1);
    memcpy(u->data, data, size);
    stub_log(4, "Firmware update started");
    pthread_create(&thread, NULL, update_worker, u);
    pthread_detach(thread);
    pthread_mutex_unlock(&mu);
    return ok();
}

uint32_t DeviceAbortLongTermOperation(Handle *h)
{
    if (!live(h)) return 0;
    if (!h->busy) return fail(RES_FAIL, "no operation running");
    h->abort = 1;
    return ok();
}

/* ---- licences: the stand-in holds no key, stores nothing and refuses ---- */
int DeviceLicenseStore(Handle *h, const char *text) { return live(h) ? (int)fail(RES_FAIL, "licence refused: the stand-in holds no key") : 0; }
int DeviceLicenseRetrieveSize(Handle *h, const char *guid) { return fail(RES_FAIL, "no such licence"); }
int DeviceLicenseRetrieve(Handle *h, const char *guid, char *buffer, int size) { return fail(RES_FAIL, "no such licence"); }
int DeviceLicenseExists(Handle *h, const char *guid) { return 0; }
int DeviceLicenseRemove(Handle *h, const char *guid) { return fail(RES_FAIL, "no such licence"); }
int DeviceLicenseGetCount(Handle *h) { return live(h) ? 0 : -1; }
int DeviceLicenseGetGuidSize(Handle *h, int index) { return 0; }
int DeviceLicenseGetGuid(Handle *h, int index, char *guid, int size) { return fail(RES_FAIL, "no such licence"); }

/* ---- memories: persistent memory, raw flash, EEPROM, flash file index ---- */
static uint32_t mem_io(Handle *h, unsigned char *mem, int memSize, void *data, int offset, int size, int write)
{
    if (!good(h)) return 0;
    if (!data || offset < 0 || size < 0 || offset + size > memSize) return fail(RES_INVALID, "outside the memory");
    pthread_mutex_lock(&mu);
    if (write) memcpy(mem + offset, data, size); else memcpy(data, mem + offset, size);
    pthread_mutex_unlock(&mu);
    return ok();
}
int DevicePersistentGetSize(Handle *h) { return live(h) ? (int)sizeof(sc.persistent) : 0; }
uint32_t DevicePersistentGetData(Handle *h, void *data, int offset, int size) { return mem_io(h, sc.persistent, sizeof(sc.persistent), data, offset, size, 0); }
uint32_t DevicePersistentSetData(Handle *h, void *data, int offset, int size) { return mem_io(h, sc.persistent, sizeof(sc.persistent), data, offset, size, 1); }
uint32_t Dev_GetFlash(Handle *h, void *data, int offset, int size, void *ctx) { return mem_io(h, sc.flash, sizeof(sc.flash), data, offset, size, 0); }
uint32_t Dev_SetFlash(Handle *h, void *data, int offset, int size, void *ctx) { return mem_io(h, sc.flash, sizeof(sc.flash), data, offset, size, 1); }

static int eeprom_key(Handle *h, uint16_t key)
{
    if (!good(h)) return 0;
    return key < 16 ? 1 : (int)fail(RES_INVALID, "no such EEPROM key");
}
int Dev_EepromGetValueSize(Handle *h, uint16_t key)
{
    if (!eeprom_key(h, key)) return 0;
    if (!sc.eeprom[key].used) return fail(RES_FAIL, "EEPROM key not set");
    ok();
    return sc.eeprom[key].len;
}
uint32_t Dev_EepromGetValue(Handle *h, uint16_t key, void *buffer, uint32_t size)
{
    if (!eeprom_key(h, key)) return 0;
    if (!sc.eeprom[key].used) return fail(RES_FAIL, "EEPROM key not set");
    if (!buffer || size < (uint32_t)sc.eeprom[key].len) return fail(RES_INVALID, "buffer too small");
    memcpy(buffer, sc.eeprom[key].data, sc.eeprom[key].len);
    return ok();
}
uint32_t Dev_EepromSetValue(Handle *h, uint16_t key, const void *buffer, uint32_t size)
{
    if (!eeprom_key(h, key)) return 0;
    if ((size && !buffer) || size > sizeof(sc.eeprom[key].data)) return fail(RES_INVALID, "value too large");
    pthread_mutex_lock(&mu);
    sc.eeprom[key].used = 1; sc.eeprom[key].len = size;
    memcpy(sc.eeprom[key].data, buffer, size);
    eeprom_save(key);
    pthread_mutex_unlock(&mu);
    return ok();
}
uint32_t Dev_EepromRemoveValue(Handle *h, uint16_t key)
{
    if (!eeprom_key(h, key)) return 0;
    if (!sc.eeprom[key].used) return fail(RES_FAIL, "EEPROM key not set");
    pthread_mutex_lock(&mu);
    sc.eeprom[key].used = 0;
    eeprom_save(key);
    pthread_mutex_unlock(&mu);
    return ok();
}

static int file_find(const char *name) { for (int i = 0; name && i < sc.fileCount; i++) if (!strcmp(sc.files[i].name, name)) return i; return -1; }
uint32_t Dev_FlashFileIndexFormat(Handle *h)
{
    if (!good(h)) return 0;
    for (int i = 0; i < sc.fileCount; i++) free(sc.files[i].data);
    sc.fileCount = sc.fileNext = 0;
    return ok();
}
uint32_t Dev_FlashFileIndexRewind(Handle *h) { if (!good(h)) return 0; sc.fileNext = 0; return ok(); }
const char *Dev_FlashFileIndexGetNext(Handle *h) { return good(h) && sc.fileNext < sc.fileCount ? sc.files[sc.fileNext++].name : NULL; }
unsigned char Dev_FlashFileIndexFileExists(Handle *h, const char *name) { return good(h) && file_find(name) >= 0; }
uint32_t Dev_FlashFileIndexCreateFile(Handle *h, const char *name, int size)
{
    int i;
    if (!good(h)) return 0;
    if (!name || !*name || strlen(name) >= sizeof(sc.files[0].name) || size < 0) return fail(RES_INVALID, "invalid file name or size");
    if ((i = file_find(name)) < 0) {
        if (sc.fileCount == 32) return fail(RES_FAIL, "file index full");
        i = sc.fileCount++;
        strcpy(sc.files[i].name, name);
    } else free(sc.files[i].data);
    sc.files[i].data = calloc(1, size + 1);
    sc.files[i].size = size;
    return ok();
}
uint32_t Dev_FlashFileIndexDeleteFile(Handle *h, const char *name)
{
    int i;
    if (!good(h)) return 0;
    if ((i = file_find(name)) < 0) return fail(RES_FAIL, "no such file");
    free(sc.files[i].data);
    memmove(&sc.files[i], &sc.files[i + 1], (--sc.fileCount - i) * sizeof(sc.files[0]));
    return ok();
}
uint32_t Dev_FlashFileIndexGetFileSize(Handle *h, const char *name, int *size)
{
    int i;
    *size = 0;
    if (!good(h)) return 0;
    if ((i = file_find(name)) < 0) return fail(RES_FAIL, "no such file");
    *size = sc.files[i].size;
    return ok();
}
static uint32_t file_io(Handle *h, const char *name, unsigned char *data, int offset, int size, int write)
{
    int i;
    if (!good(h)) return 0;
    if ((i = file_find(name)) < 0) return fail(RES_FAIL, "no such file");
    if (offset < 0 || size < 0 || offset + size > sc.files[i].size) return fail(RES_INVALID, "outside the file");
    if (write) memcpy(sc.files[i].data + offset, data, size); else memcpy(data, sc.files[i].data + offset, size);
    return ok();
}
uint32_t Dev_FlashFileIndexGetData(Handle *h, const char *name, unsigned char *data, int offset, int size) { return file_io(h, name, data, offset, size, 0); }
uint32_t Dev_FlashFileIndexSetData(Handle *h, const char *name, unsigned char *data, int offset, int size) { return file_io(h, name, data, offset, size, 1); }

/* ---- calibration: sensor values, colour profiles and geometry, in memory and in flash ---- */
static unsigned char *target_rgb(int *w, int *h)   /* the calibration target: STUB_SCAN_IMAGE as BMP */
{
    long n;
    unsigned char *d = stub_read_file(getenv("STUB_SCAN_IMAGE"), &n), *rgb = bmp_rgb(d, n, w, h);
    free(d);
    if (!rgb) fail(RES_FAIL, "no calibration target: STUB_SCAN_IMAGE names no 24/32-bit BMP");
    return rgb;
}

static int res_ok(int res, int light) { return res >= 0 && res < 3 && light >= 0 && light < 3 ? 1 : (int)fail(RES_INVALID, "no such resolution or light"); }
uint32_t Dev_SensorGetValues(Handle *h, int res, int light, uint16_t *r, uint16_t *g1, uint16_t *g2, uint16_t *b, uint16_t *swHi, uint16_t *swLo, uint16_t *delay)
{
    uint16_t *out[7] = { r, g1, g2, b, swHi, swLo, delay };
    int valid = good(h) && res_ok(res, light);
    for (int i = 0; i < 7; i++) *out[i] = valid ? sc.sensor[0][res][light][i] : 0;
    return valid ? ok() : 0;
}
uint32_t Dev_SensorSetValues(Handle *h, int res, int light, uint16_t r, uint16_t g1, uint16_t g2, uint16_t b, uint16_t swHi, uint16_t swLo, uint16_t delay)
{
    uint16_t v[7] = { r, g1, g2, b, swHi, swLo, delay };
    if (!good(h) || !res_ok(res, light)) return 0;
    memcpy(sc.sensor[0][res][light], v, sizeof(v));
    return ok();
}
static char *sensor_text(void)
{
    static char text[1024];
    int n = 0;
    for (int r = 0; r < 3; r++)
        for (int l = 0; l < 3; l++) {
            uint16_t *v = sc.sensor[0][r][l];
            n += sprintf(text + n, "%d %d %u %u %u %u %u %u %u\n", r, l, v[0], v[1], v[2], v[3], v[4], v[5], v[6]);
        }
    return text;
}
uint32_t Dev_SensorGetDataSize(Handle *h, int *size) { *size = good(h) ? (int)strlen(sensor_text()) : 0; return *size ? ok() : 0; }
uint32_t Dev_SensorGetData(Handle *h, void *data, int size)
{
    if (!good(h)) return 0;
    if (size < (int)strlen(sensor_text())) return fail(RES_INVALID, "buffer too small");
    memcpy(data, sensor_text(), strlen(sensor_text()));
    return ok();
}
uint32_t Dev_SensorSetData(Handle *h, const char *data, int size)
{
    char *text, *line;
    unsigned v[9];
    uint16_t values[3][3][7];
    if (!good(h)) return 0;
    memcpy(values, sc.sensor[0], sizeof(values));
    text = calloc(1, size + 1);
    memcpy(text, data, size);
    for (line = strtok(text, "\n"); line; line = strtok(NULL, "\n")) {
        if (sscanf(line, "%u %u %u %u %u %u %u %u %u", &v[0], &v[1], &v[2], &v[3], &v[4], &v[5], &v[6], &v[7], &v[8]) != 9 || v[0] > 2 || v[1] > 2) {
            free(text);
            return fail(RES_INVALID, "sensor data: expected lines \"resolution light 7 values\"");
        }
        for (int i = 0; i < 7; i++) values[v[0]][v[1]][i] = v[i + 2];
    }
    free(text);
    memcpy(sc.sensor[0], values, sizeof(values));
    return ok();
}
uint32_t Dev_SensorMemoryToFlash(Handle *h) { if (!good(h)) return 0; memcpy(sc.sensor[1], sc.sensor[0], sizeof(sc.sensor[0])); return ok(); }
uint32_t Dev_SensorFlashToMemory(Handle *h) { if (!good(h)) return 0; memcpy(sc.sensor[0], sc.sensor[1], sizeof(sc.sensor[0])); return ok(); }

static int color_index(int res, int light, int col, int cfg)
{
    if (res < 0 || res > 2 || light < 0 || light > 2 || col < 0 || col > 1 || cfg < 0 || cfg > 2)
        return fail(RES_INVALID, "no such colour profile"), -1;
    return res * 18 + light * 6 + col * 3 + cfg;
}
static void color_copy(Profile *to, Profile *from)
{
    free(to->rgb);
    *to = *from;
    if (from->rgb) to->rgb = malloc((size_t)from->w * from->h * 3), memcpy(to->rgb, from->rgb, (size_t)from->w * from->h * 3);
}
static uint32_t color_move(Handle *h, int res, int light, int col, int cfg, int toFlash)
{
    int i = color_index(res, light, col, cfg);
    if (!good(h) || i < 0) return 0;
    if (!sc.color[!toFlash][i].rgb) return fail(RES_FAIL, "colour profile not calibrated");
    color_copy(&sc.color[toFlash][i], &sc.color[!toFlash][i]);
    return ok();
}
static uint32_t color_move_all(Handle *h, int toFlash)
{
    if (!good(h)) return 0;
    for (int i = 0; i < 54; i++) color_copy(&sc.color[toFlash][i], &sc.color[!toFlash][i]);
    return ok();
}
uint32_t Dev_ColorMemoryToFlash(Handle *h, int res, int light, int col, int cfg, unsigned char newFormat) { return color_move(h, res, light, col, cfg, 1); }
uint32_t Dev_ColorFlashToMemory(Handle *h, int res, int light, int col, int cfg, unsigned char newFormat) { return color_move(h, res, light, col, cfg, 0); }
uint32_t Dev_ColorMemoryToFlashAll(Handle *h, unsigned char newFormat) { return color_move_all(h, 1); }
uint32_t Dev_ColorFlashToMemoryAll(Handle *h, unsigned char newFormat) { return color_move_all(h, 0); }
uint32_t Dev_ColorRgb24ToMemory(Handle *h, const void *buf, int w, int ht, int res, int light, int col, int cfg)
{
    int i = color_index(res, light, col, cfg);
    Profile p = { w, ht, (unsigned char *)buf };
    if (!good(h) || i < 0) return 0;
    if (!buf || w <= 0 || ht <= 0) return fail(RES_INVALID, "invalid image");
    color_copy(&sc.color[0][i], &p);
    return ok();
}
uint32_t Dev_ColorMemoryToRgb24Prepare(Handle *h, int *w, int *ht, int *size, int res, int light, int col, int cfg)
{
    int i = color_index(res, light, col, cfg);
    *w = *ht = *size = 0;
    if (!good(h) || i < 0) return 0;
    if (!sc.color[0][i].rgb) return fail(RES_FAIL, "colour profile not calibrated");
    *w = sc.color[0][i].w; *ht = sc.color[0][i].h; *size = *w * *ht * 3;
    sc.prepared = i;
    return ok();
}
uint32_t Dev_ColorMemoryToRgb24Get(Handle *h, void *buf, int size)
{
    Profile *p = &sc.color[0][sc.prepared];
    if (!good(h)) return 0;
    if (!p->rgb || size < p->w * p->h * 3) return fail(RES_INVALID, "nothing prepared or buffer too small");
    memcpy(buf, p->rgb, (size_t)p->w * p->h * 3);
    return ok();
}
uint32_t Dev_ColorClearInMemory(Handle *h, int res, int light, int col, int cfg)
{
    int i = color_index(res, light, col, cfg);
    if (!good(h) || i < 0) return 0;
    free(sc.color[0][i].rgb);
    sc.color[0][i].rgb = NULL;
    return ok();
}
uint32_t Dev_ColorFlashToJpegPrepare(Handle *h, uint32_t *size, int res, int light, int col, int cfg, unsigned char newFormat)
{
    int i = color_index(res, light, col, cfg);
    Profile *p;
    *size = 0;
    if (!good(h) || i < 0) return 0;
    if (!(p = &sc.color[1][i])->rgb) return fail(RES_FAIL, "colour profile not in flash");
    free(sc.jpeg);
    stub_jpeg_encode(p->rgb, p->w, p->h, p->w * 3, JCS_RGB, 90, &sc.jpeg, &sc.jpegSize);
    *size = sc.jpegSize;
    return ok();
}
uint32_t Dev_ColorFlashToJpegGet(Handle *h, void *buf, uint32_t size) { return good(h) ? get_prepared(sc.jpeg, sc.jpegSize, buf, size) : 0; }

unsigned char Dev_GeometrySetCalibration(Handle *h, const char *text)
{
    if (!good(h)) return 0;
    if (!text || !*text) return fail(RES_INVALID, "empty geometry calibration");
    free(sc.geometry[0]);
    sc.geometry[0] = strdup(text);
    return ok();
}
unsigned char Dev_GeometryPrepareCalibration(Handle *h, uint32_t *size)
{
    *size = 0;
    if (!good(h)) return 0;
    if (!sc.geometry[0]) return fail(RES_FAIL, "geometry not calibrated");
    *size = strlen(sc.geometry[0]) + 1;
    return ok();
}
unsigned char Dev_GeometryGetCalibration(Handle *h, char *buf, uint32_t size)
{
    if (!good(h)) return 0;
    if (!sc.geometry[0] || size < strlen(sc.geometry[0]) + 1) return fail(RES_INVALID, "not calibrated or buffer too small");
    strcpy(buf, sc.geometry[0]);
    return ok();
}
static unsigned char geometry_move(Handle *h, int toFlash)
{
    if (!good(h)) return 0;
    if (!sc.geometry[!toFlash]) return fail(RES_FAIL, "geometry not calibrated");
    free(sc.geometry[toFlash]);
    sc.geometry[toFlash] = strdup(sc.geometry[!toFlash]);
    return ok();
}
unsigned char Dev_GeometryMemoryToFlash(Handle *h, unsigned char newFormat) { return geometry_move(h, 1); }
unsigned char Dev_GeometryFlashToMemory(Handle *h, unsigned char newFormat) { return geometry_move(h, 0); }

/* the geometry calibration of a target of w x h pixels, online (the target is STUB_SCAN_IMAGE) or offline */
static char *geometry_text(int w, int h)
{
    char text[256];
    snprintf(text, sizeof(text), "TargetWidthPx=%d TargetHeightPx=%d PaneWidthMm=%d PaneHeightMm=%d",
             w, h, w * 1000 / PPM_FULL, h * 1000 / PPM_FULL);
    return strdup(text);
}
static unsigned char offline_done(char *text, uint32_t *size)
{
    free(offline);
    offline = text;
    *size = strlen(text) + 1;
    return ok();
}
unsigned char Dev_GeometryCalibrateOfflinePrepare(const void *bgr, int w, int h, int stride, uint32_t *size, unsigned char newDevice)
{
    *size = 0;
    return image_ok(bgr, w, h) ? offline_done(geometry_text(w, h), size) : 0;
}
unsigned char Dev_GeometryCalibrateOfflineFromText(const char *values, uint32_t *size)   /* "TargetWidthPx=.. TargetHeightPx=.." */
{
    char w[16] = "", h[16] = "";
    long n = values ? (long)strlen(values) : 0;
    *size = 0;
    stub_find_value((const unsigned char *)values, n, "TargetWidthPx", w, sizeof(w));
    stub_find_value((const unsigned char *)values, n, "TargetHeightPx", h, sizeof(h));
    if (atoi(w) <= 0 || atoi(h) <= 0) return fail(RES_INVALID, "values: expected TargetWidthPx=<px> TargetHeightPx=<px>");
    return offline_done(geometry_text(atoi(w), atoi(h)), size);
}
unsigned char Dev_GeometryCalibrateOfflineGet(char *buf, uint32_t size) { return get_prepared(offline, offline ? strlen(offline) + 1 : 0, buf, size); }

/* CalibrationFlag bits: resolutions 0-2, lights 3-5, colours 6-7, flash 8, format 10, light configs 12-14 */
static uint32_t calibrate(Handle *h, uint32_t flags, int what)
{
    int w, ht, done = 0;
    unsigned char *rgb;
    long sum = 0;
    if (!good(h)) return 0;
    if (!(rgb = target_rgb(&w, &ht))) return 0;
    for (long i = 0; i < (long)w * ht * 3; i++) sum += rgb[i];
    pthread_mutex_lock(&mu);
    for (int r = 0; r < 3; r++) {
        if (!(flags & (1u << r))) continue;
        for (int l = 0; what == 0 && l < 3; l++)
            if (flags & (8u << l)) {
                long g = 200L * 256 * w * ht * 3 / (sum + 1);
                uint16_t gain = g > 65535 ? 65535 : (uint16_t)g, v[7] = { gain, gain, gain, gain, 0, flags & 256 ? 100 : 1000, 0 };
                memcpy(sc.sensor[0][r][l], v, sizeof(v));
                done++;
            }
        for (int c = 0; what == 1 && c < 2; c++)
            for (int cfg = 0; cfg < 3; cfg++)
                if ((flags & (64u << c)) && (flags & (4096u << cfg))) {
                    Profile p = { w, ht, rgb };
                    color_copy(&sc.color[0][color_index(r, 1, c, cfg)], &p);
                    done++;
                }
    }
    if (what == 2) {
        free(sc.geometry[0]);
        sc.geometry[0] = geometry_text(w, ht);
        done++;
    }
    pthread_mutex_unlock(&mu);
    free(rgb);
    return done ? ok() : fail(RES_INVALID, "the flags select nothing to calibrate");
}
uint32_t Dev_CalibrateSensor(Handle *h, uint32_t flags, void *ctx) { return calibrate(h, flags, 0); }
uint32_t Dev_CalibrateColor(Handle *h, uint32_t flags, void *ctx) { return calibrate(h, flags, 1); }
uint32_t Dev_CalibrateGeometry(Handle *h, uint32_t flags, void *ctx) { return calibrate(h, flags, 2); }
uint32_t Dev_CalibrateFormat(Handle *h, uint32_t flags) { if (!good(h)) return 0; sc.newCalibFormat = (flags & 1024) != 0; return ok(); }

uint32_t Dev_SharpenStartStream(Handle *h) { if (!good(h)) return 0; sc.sharpen = 1; return ok(); }
uint32_t Dev_SharpenStopStream(Handle *h) { if (!good(h)) return 0; if (!sc.sharpen) return fail(RES_FAIL, "no stream running"); sc.sharpen = 0; return ok(); }

/* ---- device callbacks ---- */
uint32_t Dev_SetProximityHandler(Handle *h, ProximityHandler handler) { if (!live(h)) return 0; h->prox = handler; return ok(); }
uint32_t Dev_SetProximity(Handle *h, int active, int threshold, int interval)
{
    if (!good(h)) return 0;
    if (threshold < 0 || interval < 0) return fail(RES_INVALID, "invalid threshold or interval");
    pthread_mutex_lock(&mu);
    h->proxActive = active; h->proxThreshold = threshold; h->proxInterval = interval;
    if (active && h->prox) h->prox(threshold, interval, h->doc ? 100 : 0, 0);   /* the current reading */
    pthread_mutex_unlock(&mu);
    return ok();
}
uint32_t Dev_SetDsmLogHandler(Handle *h, DsmLogHandler handler) { if (!live(h)) return 0; h->dsm = handler; return ok(); }
