/* Stand-in for the page scanner's native library PageScanApi.native.dll (and the ExUtils
   entry points of PageScanApi.dll): simulates one page scanner ("pagescan" in STUB_DEVICES)
   with its state in this process. Not the maker's code.
   What the device sees comes from settings, read when it looks (a watcher thread polls them
   while connected or while a plug callback is set, and raises the events on each change):
     STUB_PAGE_IMAGE  binary PPM (P6) file: the page on the glass (unset: empty glass, no document)
     STUB_MRZ         text file: the MRZ printed on that page (read by OCR on the device and on the PC)
     STUB_BARCODE     file: a barcode shown to the barcode reader / printed on the page
     STUB_MSR         file: the tracks of a card swiped through the magnetic stripe reader
     STUB_TOUCH       "x,y" (0..1): a finger on the display (unset: lifted)
     STUB_BATTERY     battery charge level in percent (unset: 100)
   Firmware and boot loader versions, configuration, clock and RFID mode are kept with
   stub_state_set("pagescan"). */
#define _GNU_SOURCE
#include "common.h"
#include <pthread.h>
#include <time.h>
#include <unistd.h>
#include <math.h>
#include <stdarg.h>

#define DEV "pagescan"
enum { OK = 0, FAIL = 1, NOT_FOUND = 0x33, NOT_CONNECTED = 0x34, ALREADY_CONNECTED = 0x35,
       BUFFER_SIZE = 0x47, INVALID_ARGUMENT = 0x49, UNSUPPORTED = 0x62 };
enum { L_ERROR = 0x12, L_INFO = 0x14, L_DEBUG = 0x15 };
enum { IR, VIS, UV, UVVIS, LIGHTS };
enum { CLIP_NONE, CLIP_DOC, CLIP_FACE, CLIP_MRZ };
/* UV, colour, barcode, MSR, external status LED, graphical display, battery, real time clock */
#define FEATURES 0xCAFu
#define DISPLAY_W 320
#define DISPLAY_H 240

typedef void (*TOnDebug)(int timestamp, const char *thread, const char *domain, int level,
                         const char *function, const char *message);
static TOnDebug onDebug;
static int debugLevel;

static void stub_debug(int level, const char *function, const char *message)
{
    if (onDebug && level <= debugLevel)
        onDebug((int)time(NULL), "main", "PageScanApi", level, function, message);
}

static void logf_(int level, const char *function, const char *fmt, ...) __attribute__((format(printf, 3, 4)));
static void logf_(int level, const char *function, const char *fmt, ...)
{
    char msg[512];
    va_list ap;
    va_start(ap, fmt);
    vsnprintf(msg, sizeof(msg), fmt, ap);
    va_end(ap);
    stub_debug(level, function, msg);
}

void SetupDebug(TOnDebug handler, int level)
{
    onDebug = handler;
    debugLevel = level;
    stub_debug(0x14, "SetupDebug", "page scanner stand-in: debug set up");
}

/* ---- last error ---- */
static int lastError;
static char lastMessage[256];

static int fail(int code, const char *function, const char *message)
{
    lastError = code;
    snprintf(lastMessage, sizeof(lastMessage), "%s: %s", function, message);
    stub_debug(L_ERROR, function, message);
    return code;
}
#define FAIL_IF(cond, code, msg) do { if (cond) return fail(code, __func__, msg); } while (0)
#define NEED_CONNECTION() FAIL_IF(!is_connected(), NOT_CONNECTED, "device not connected")

void GetLastPSAError(int *error, char *message, int maxLength)
{
    *error = lastError;
    if (message && maxLength > 0)
        snprintf(message, maxLength, "%s", lastMessage);
}

/* ---- device state ---- */
#pragma pack(push, 1)
typedef struct { char CompileDate[12]; char CompileTime[9]; int Version, Number; } TPSAAPIInfo;
typedef struct { char CompileDate[12]; char CompileTime[9]; uint8_t Support[7]; int Version, Number; } TPSADeviceInfo;
typedef struct { uint32_t ir, uvOnly, uv3, vis, resolution, flags; } TPSAScanSettingsEx;
typedef struct { uint8_t Enabled, Color, Usage; uint32_t Duration, HighTime, LowTime; } TPSAStatusLEDSettings;
typedef struct { uint8_t Volume; int32_t Duration, HighTime, LowTime; } TPSABuzzerSettings2;
#pragma pack(pop)

static pthread_mutex_t lock = PTHREAD_MUTEX_INITIALIZER;
static volatile int connected;

/* unplugging ends the connection */
static int is_connected(void)
{
    if (connected && !stub_plugged(DEV))
        connected = 0;
    return connected;
}
static int autoReset = 1, stateLoaded;
static char fwVersion[32] = "1.0", fwDate[12] = "2020-01-01", fwTime[9] = "00:00:00", bootVersion[32], fpgaVersion[32];
static unsigned char *config;
static int configSize;
static long clockOffset;
static int rfidMode = 3;
static const char *eeprom[] = { "PENTA-4", "PS0000001", "\x00\x02\x01" }; /* product id, serial no, PCB revision */
static const int eepromSize[] = { 7, 9, 3 };
static const char initialConfig[] = "<?xml version=\"1.0\" encoding=\"utf-8\"?>\r\n<configuration>\r\n</configuration>\r\n";

/* volatile settings, back to their defaults on reset */
static TPSAScanSettingsEx scanSettings;
static double exposure[LIGHTS], thumbExposure;
static TPSAStatusLEDSettings leds[2]; /* [0] inactive, [1] active */
static TPSABuzzerSettings2 buzzer;
static int uvTestEnabled[3];
static int barcodeQueueSize;

/* scan results */
static int scanned, scanW, scanH, scanPpm, hasBox, boxX, boxY, boxW, boxH;
static unsigned char *scanImage[LIGHTS];
static double motion, prevCx = -1, prevCy;
static char *scanMrz, *scanBarcode;
static int uvResult[3] = { 2, 2, 2 };
static unsigned char *prepared;
static size_t preparedSize;
static double ambientArtifacts = -1, thumbArtifacts = -1;
static int thumbW, thumbH;
static unsigned char *thumb;

/* what the device has read */
static char *barcodes[16], *msr;
static int barcodeCount;

/* display */
typedef struct { unsigned page, pos, w, h; unsigned char *data; } Slot;
static Slot slots[32];
static unsigned char *font;

static void volatile_defaults(void)
{
    TPSAScanSettingsEx s = { 1, 1, 0, 1, 2, 0 }; /* IR, UV and visible light, default resolution */
    TPSAStatusLEDSettings inactive = { 1, 1, 2, 0, 0, 0 }, active = { 1, 2, 2, 0, 0, 0 };
    TPSABuzzerSettings2 b = { 50, 100, 500, 500 };
    scanSettings = s;
    for (int i = 0; i < LIGHTS; i++)
        exposure[i] = 1.0;
    thumbExposure = 1.0;
    leds[0] = inactive;
    leds[1] = active;
    buzzer = b;
    uvTestEnabled[0] = uvTestEnabled[1] = uvTestEnabled[2] = 1;
    barcodeQueueSize = 16;
    scanned = 0;
    barcodeCount = 0;
    free(msr);
    msr = NULL;
}

static void load_state(void)
{
    char value[64], key[16];
    if (stateLoaded)
        return;
    stateLoaded = 1;
    volatile_defaults();
    stub_state_get(DEV, "fwversion", fwVersion, sizeof(fwVersion));
    stub_state_get(DEV, "fwdate", fwDate, sizeof(fwDate));
    stub_state_get(DEV, "fwtime", fwTime, sizeof(fwTime));
    stub_state_get(DEV, "bootversion", bootVersion, sizeof(bootVersion));
    stub_state_get(DEV, "fpgaversion", fpgaVersion, sizeof(fpgaVersion));
    if (stub_state_get(DEV, "rfidmode", value, sizeof(value)))
        rfidMode = atoi(value);
    if (stub_state_get(DEV, "clockoffset", value, sizeof(value)))
        clockOffset = atol(value);
    else { /* a new device's clock shows the PC's local time */
        time_t now = time(NULL);
        struct tm tm;
        localtime_r(&now, &tm);
        clockOffset = (long)(timegm(&tm) - now);
    }
    /* the configuration is kept as hex in chunks (cfg0, cfg1, ...) of 960 digits */
    if (stub_state_get(DEV, "cfgsize", value, sizeof(value)) && (configSize = atoi(value)) > 0) {
        char chunk[1024];
        config = malloc(configSize);
        for (int i = 0; i < configSize; i++) {
            if (i % 480 == 0) {
                snprintf(key, sizeof(key), "cfg%d", i / 480);
                if (!stub_state_get(DEV, key, chunk, sizeof(chunk)))
                    chunk[0] = 0;
            }
            unsigned v = 0;
            sscanf(chunk + (i % 480) * 2, "%2x", &v);
            config[i] = (unsigned char)v;
        }
    } else {
        configSize = sizeof(initialConfig) - 1;
        config = malloc(configSize);
        memcpy(config, initialConfig, configSize);
    }
}

static void save_config(void)
{
    char chunk[1024], key[16], value[16];
    for (int i = 0; i < configSize; i += 480) {
        int n = configSize - i < 480 ? configSize - i : 480;
        for (int k = 0; k < n; k++)
            sprintf(chunk + 2 * k, "%02x", config[i + k]);
        snprintf(key, sizeof(key), "cfg%d", i / 480);
        stub_state_set(DEV, key, chunk);
    }
    snprintf(value, sizeof(value), "%d", configSize);
    stub_state_set(DEV, "cfgsize", value);
}

/* ---- what the device sees ---- */
static char *read_text(const char *setting)
{
    long size;
    char *text = (char *)stub_read_file(getenv(setting), &size);
    if (text)
        while (size > 0 && (text[size - 1] == '\n' || text[size - 1] == '\r' || text[size - 1] == ' '))
            text[--size] = 0;
    return text;
}

static int page_present(void)
{
    const char *path = getenv("STUB_PAGE_IMAGE");
    return path && *path && access(path, R_OK) == 0;
}

/* Reads the page (binary PPM) scaled to w x h; an empty glass is black. */
static unsigned char *see_page(int w, int h)
{
    long size;
    unsigned char *file = page_present() ? stub_read_file(getenv("STUB_PAGE_IMAGE"), &size) : NULL;
    unsigned char *img = calloc((size_t)w * h, 3);
    int pw = 0, ph = 0, maxval = 0, field = 0;
    long i = 2;
    if (file && size > 2 && file[0] == 'P' && file[1] == '6') {
        while (field < 3 && i < size) {
            if (file[i] == '#')
                while (i < size && file[i] != '\n') i++;
            else if (file[i] >= '0' && file[i] <= '9') {
                int v = 0;
                while (i < size && file[i] >= '0' && file[i] <= '9')
                    v = v * 10 + file[i++] - '0';
                if (field == 0) pw = v; else if (field == 1) ph = v; else maxval = v;
                field++;
                continue;
            }
            i++;
        }
        i++;
        if (field == 3 && maxval == 255 && pw > 0 && ph > 0 && i + (long)pw * ph * 3 <= size)
            for (int y = 0; y < h; y++)
                for (int x = 0; x < w; x++)
                    memcpy(img + ((size_t)y * w + x) * 3, file + i + ((long)(y * ph / h) * pw + x * pw / w) * 3, 3);
        else
            logf_(L_ERROR, "see_page", "%s is not a binary PPM (P6, 255) file", getenv("STUB_PAGE_IMAGE"));
    }
    free(file);
    return img;
}

static int clamp(double v) { return v < 0 ? 0 : v > 255 ? 255 : (int)v; }

/* One light's view of the page: infrared shows the brightest channel (coloured inks vanish,
   carbon/B900 ink stays black), ultraviolet shows the glow of optical brighteners (blue excess). */
static void light_view(const unsigned char *page, unsigned char *out, size_t pixels, int light, double factor)
{
    for (size_t i = 0; i < pixels; i++) {
        const unsigned char *p = page + i * 3;
        int r = p[0], g = p[1], b = p[2];
        int u = clamp(3.0 * (b - (r + g) / 2.0)), m = r > g ? (r > b ? r : b) : (g > b ? g : b);
        int v[3];
        switch (light) {
        case IR: v[0] = v[1] = v[2] = m; break;
        case UV: v[0] = v[1] = u / 4; v[2] = u; break;
        case UVVIS: v[0] = (r + u / 4) / 2; v[1] = (g + u / 4) / 2; v[2] = (b + u) / 2; break;
        default: v[0] = r; v[1] = g; v[2] = b;
        }
        for (int c = 0; c < 3; c++)
            out[i * 3 + c] = (unsigned char)clamp(v[c] * factor);
    }
}

static int resolution_info(int resolution, int *w, int *h, int *ppm)
{
    if (resolution == 2) { *w = 1944; *h = 1100; *ppm = 15748; return 1; }   /* 400 dpi */
    if (resolution == 1 || resolution == 3 || resolution == 4) { *w = 972; *h = 550; *ppm = 7874; return 1; }
    return 0;
}

/* ---- connection ---- */
static pthread_t watcher;
static int watching;
static void start_watcher(void);
static int look_readers(void);
static char *seenBarcode, *seenMsr, *seenTouch;
static int seenDocument;

static char *dup_setting(const char *name)
{
    const char *v = getenv(name);
    return v && *v ? strdup(v) : NULL;
}

unsigned char IsDevicePlugged(void) { return stub_plugged(DEV); }
unsigned char IsDeviceConnected(void) { return is_connected(); }

int ConnectToDevice(void)
{
    FAIL_IF(!stub_plugged(DEV), NOT_FOUND, "no page scanner plugged");
    FAIL_IF(connected, ALREADY_CONNECTED, "already connected");
    load_state();
    if (autoReset)
        volatile_defaults();
    pthread_mutex_lock(&lock);
    seenDocument = page_present();
    free(seenBarcode); free(seenMsr); free(seenTouch);
    seenBarcode = dup_setting("STUB_BARCODE");
    seenMsr = dup_setting("STUB_MSR");
    seenTouch = dup_setting("STUB_TOUCH");
    connected = 1;
    pthread_mutex_unlock(&lock);
    start_watcher();
    logf_(L_INFO, __func__, "connected, firmware %s", fwVersion);
    return OK;
}

int DisconnectFromDevice(void)
{
    NEED_CONNECTION();
    connected = 0;
    stub_debug(L_INFO, __func__, "disconnected");
    return OK;
}

int ResetDevice(void)
{
    NEED_CONNECTION();
    pthread_mutex_lock(&lock);
    volatile_defaults();
    pthread_mutex_unlock(&lock);
    stub_debug(L_INFO, __func__, "device reset");
    return OK;
}

int SetAutoReset(unsigned char enabled) { autoReset = enabled; return OK; }
int GetAutoReset(unsigned char *enabled) { *enabled = (unsigned char)autoReset; return OK; }

/* ---- information ---- */
const char *GetDllVersion(void) { return "4.0.1.0"; }

int GetAPIInfo(TPSAAPIInfo *info)
{
    snprintf(info->CompileDate, sizeof(info->CompileDate), "%s", __DATE__);
    snprintf(info->CompileTime, sizeof(info->CompileTime), "%s", __TIME__);
    info->Version = 4;
    info->Number = 0;
    return OK;
}

static void firmware_numbers(int *major, int *minor)
{
    *major = *minor = 0;
    sscanf(fwVersion, "%d.%d", major, minor);
}

int GetSystemInfo(TPSADeviceInfo *info)
{
    NEED_CONNECTION();
    memset(info, 0, sizeof(*info));
    snprintf(info->CompileDate, sizeof(info->CompileDate), "%s", fwDate);
    snprintf(info->CompileTime, sizeof(info->CompileTime), "%s", fwTime);
    for (int i = 0; i < 7; i++)   /* UV, colour, barcode, MSR, display, ext. LED, ext. buzzer */
        info->Support[i] = (FEATURES >> i) & 1;
    firmware_numbers(&info->Version, &info->Number);
    return OK;
}

int GetSystemInfoFlags(uint32_t *flags)
{
    NEED_CONNECTION();
    *flags = FEATURES;
    return OK;
}

int GetSystemVidPid(int *vid, int *pid)
{
    NEED_CONNECTION();
    *vid = 0x1AC2;
    *pid = 0x000F;
    return OK;
}

int GetResolutionInfo(uint32_t resolution, int *w, int *h, int *ppmX, int *ppmY)
{
    FAIL_IF(!resolution_info((int)resolution, w, h, ppmX), INVALID_ARGUMENT, "unsupported resolution");
    *ppmY = *ppmX;
    return OK;
}

int GetBatteryChargeLevel(int *level)
{
    NEED_CONNECTION();
    *level = getenv("STUB_BATTERY") ? atoi(getenv("STUB_BATTERY")) : 100;
    return OK;
}

/* ---- properties ---- */
static int property_string(uint32_t key, char *out, size_t n)
{
    int major, minor;
    firmware_numbers(&major, &minor);
    switch (key) {
    case 1: snprintf(out, n, "%s", __DATE__); return 1;
    case 2: snprintf(out, n, "%s", __TIME__); return 1;
    case 3: snprintf(out, n, "%s", GetDllVersion()); return 1;
    case 4: snprintf(out, n, "4.0"); return 1;
    }
    if (!connected)
        return 0;
    switch (key) {
    case 22: snprintf(out, n, "%s", fwDate); return 1;
    case 23: snprintf(out, n, "%s", fwTime); return 1;
    case 24: snprintf(out, n, "%d.%d.0.0", major, minor); return 1;
    case 51: snprintf(out, n, "%.*s", eepromSize[0], eeprom[0]); return 1;
    case 52: snprintf(out, n, "%.*s", eepromSize[1], eeprom[1]); return 1;
    case 53: snprintf(out, n, "%d.%d", eeprom[2][1], eeprom[2][2]); return 1;
    }
    return 0;
}

static int property_int(uint32_t key, int *value)
{
    int major, minor;
    static const int support[] = { 0, 1, 2, 3, 4, 5, 6, 7, 9, 10, 11 }; /* keys 100..110: feature bits */
    if (!connected)
        return 0;
    firmware_numbers(&major, &minor);
    if (key == 25 || key == 26) { *value = key == 25 ? major : minor; return 1; }
    if (key >= 100 && key <= 110) { *value = (FEATURES >> support[key - 100]) & 1; return 1; }
    if (key == 120 || key == 121) { *value = key == 121; return 1; } /* no doc flip; barcode on PC */
    return 0;
}

unsigned char HasPropertyString(uint32_t key) { char s[64]; return property_string(key, s, sizeof(s)); }
unsigned char HasPropertyInt(uint32_t key) { int v; return property_int(key, &v); }
unsigned char HasPropertyUInt(uint32_t key) { return connected && (key == 20 || key == 21); }
unsigned char HasPropertyDouble(uint32_t key) { return 0; }

int GetPropertyStringSize(uint32_t key, int *size)
{
    char s[64];
    FAIL_IF(!property_string(key, s, sizeof(s)), INVALID_ARGUMENT, "no such string property");
    *size = (int)strlen(s) + 1;
    return OK;
}

int GetPropertyString(uint32_t key, char *buffer, int size)
{
    char s[64];
    FAIL_IF(!property_string(key, s, sizeof(s)), INVALID_ARGUMENT, "no such string property");
    FAIL_IF(size < (int)strlen(s) + 1, BUFFER_SIZE, "buffer too small");
    strcpy(buffer, s);
    return OK;
}

int GetPropertyInt(uint32_t key, int *value)
{
    FAIL_IF(!property_int(key, value), INVALID_ARGUMENT, "no such int property");
    return OK;
}

int GetPropertyUInt(uint32_t key, uint32_t *value)
{
    FAIL_IF(!HasPropertyUInt(key), INVALID_ARGUMENT, "no such uint property");
    *value = key == 20 ? 0x1AC2 : 0x000F;
    return OK;
}

int GetPropertyDouble(uint32_t key, double *value)
{
    return fail(INVALID_ARGUMENT, __func__, "no such double property");
}

/* ---- firmware and configuration ---- */
static int update(const unsigned char *data, size_t size, const char *what, char *version, size_t n,
                  const char *stateKey, const char *function)
{
    char v[32], message[64];
    const char *key = version == bootVersion ? "BootloaderVersion" : "FirmwareVersion";
    if (!connected)
        return fail(NOT_CONNECTED, function, "device not connected");
    snprintf(message, sizeof(message), "no %s in the update file", key);
    if (!data || size == 0 || !stub_find_value(data, (long)size, key, v, sizeof(v)))
        return fail(INVALID_ARGUMENT, function, message);
    snprintf(version, n, "%s", v);
    stub_state_set(DEV, stateKey, v);
    if (version == fwVersion) {
        if (!stub_find_value(data, (long)size, "CompileDate", fwDate, sizeof(fwDate))) fwDate[0] = 0;
        if (!stub_find_value(data, (long)size, "CompileTime", fwTime, sizeof(fwTime))) fwTime[0] = 0;
        stub_state_set(DEV, "fwdate", fwDate);
        stub_state_set(DEV, "fwtime", fwTime);
    }
    logf_(L_INFO, function, "%s updated to %s (%zu bytes)", what, v, size);
    return OK;
}

int UpdateFirmware(const unsigned char *data, size_t size, int lineCount, unsigned char updateBootCode)
{
    int records = 0;
    for (size_t i = 0; data && i < size; i++)
        records += data[i] == ':';
    FAIL_IF(lineCount != records, INVALID_ARGUMENT, "line count does not match the file's records");
    if (updateBootCode)
        return update(data, size, "bootloader", bootVersion, sizeof(bootVersion), "bootversion", __func__);
    return update(data, size, "firmware", fwVersion, sizeof(fwVersion), "fwversion", __func__);
}

int UpdateDevice(uint32_t type, const unsigned char *data, int size)
{
    if (type == 0)
        return update(data, size, "firmware", fwVersion, sizeof(fwVersion), "fwversion", __func__);
    if (type == 1)
        return update(data, size, "FPGA configuration", fpgaVersion, sizeof(fpgaVersion), "fpgaversion", __func__);
    if (type == 0xF0000000u)
        return update(data, size, "bootloader", bootVersion, sizeof(bootVersion), "bootversion", __func__);
    return fail(INVALID_ARGUMENT, __func__, "unknown update type");
}

int RequestPentaConfig(int *size)
{
    NEED_CONNECTION();
    *size = configSize;
    return OK;
}

int GetPentaConfig(unsigned char *buffer)
{
    NEED_CONNECTION();
    memcpy(buffer, config, configSize);
    return OK;
}

int SetPentaConfig(const unsigned char *buffer, int size)
{
    NEED_CONNECTION();
    FAIL_IF(size <= 0 || !memmem(buffer, size, "<configuration", 14), INVALID_ARGUMENT,
            "not a configuration (no <configuration> element)");
    free(config);
    config = malloc(size);
    memcpy(config, buffer, size);
    configSize = size;
    save_config();
    logf_(L_INFO, __func__, "configuration of %d bytes stored", size);
    return OK;
}

/* ---- clock, EEPROM, RFID mode (also ExUtils* of PageScanApi.dll) ---- */
int GetRealTimeClock(int *year, int *month, int *day, int *hour, int *minute, int *second)
{
    time_t t;
    struct tm tm;
    NEED_CONNECTION();
    t = time(NULL) + clockOffset;
    gmtime_r(&t, &tm);
    *year = tm.tm_year + 1900; *month = tm.tm_mon + 1; *day = tm.tm_mday;
    *hour = tm.tm_hour; *minute = tm.tm_min; *second = tm.tm_sec;
    return OK;
}

int SetRealTimeClock(int year, int month, int day, int hour, int minute, int second)
{
    struct tm tm = { 0 };
    char value[32];
    NEED_CONNECTION();
    FAIL_IF(year < 2000 || year > 2099 || month < 1 || month > 12 || day < 1 || day > 31 || hour < 0 || hour > 23
            || minute < 0 || minute > 59 || second < 0 || second > 59, INVALID_ARGUMENT, "invalid date or time");
    tm.tm_year = year - 1900; tm.tm_mon = month - 1; tm.tm_mday = day;
    tm.tm_hour = hour; tm.tm_min = minute; tm.tm_sec = second;
    clockOffset = (long)(timegm(&tm) - time(NULL));
    snprintf(value, sizeof(value), "%ld", clockOffset);
    stub_state_set(DEV, "clockoffset", value);
    return OK;
}

int ExUtilsGetRealTimeClock(int *y, int *mo, int *d, int *h, int *mi, int *s) { return GetRealTimeClock(y, mo, d, h, mi, s); }
int ExUtilsSetRealTimeClock(int y, int mo, int d, int h, int mi, int s) { return SetRealTimeClock(y, mo, d, h, mi, s); }

int ExUtilsGetEepromValueSize(int key, int *size, unsigned char flags)
{
    NEED_CONNECTION();
    FAIL_IF(key < 0 || key > 2, INVALID_ARGUMENT, "unknown EEPROM key");
    *size = eepromSize[key];
    return OK;
}

int ExUtilsGetEepromValue(int key, unsigned char *buffer, int size, unsigned char flags)
{
    NEED_CONNECTION();
    FAIL_IF(key < 0 || key > 2, INVALID_ARGUMENT, "unknown EEPROM key");
    FAIL_IF(size < eepromSize[key], BUFFER_SIZE, "buffer too small");
    memcpy(buffer, eeprom[key], eepromSize[key]);
    return OK;
}

int ExUtilsGetRfidOperationMode(int *mode)
{
    NEED_CONNECTION();
    *mode = rfidMode;
    return OK;
}

int ExUtilsSetRfidOperationMode(int mode, int resetTime)
{
    char value[8];
    NEED_CONNECTION();
    FAIL_IF(mode != 2 && mode != 3, INVALID_ARGUMENT, "mode must be 2 (maintenance) or 3 (normal)");
    rfidMode = mode;
    snprintf(value, sizeof(value), "%d", mode);
    stub_state_set(DEV, "rfidmode", value);
    logf_(L_INFO, __func__, "RFID reader in %s mode", mode == 2 ? "maintenance" : "normal");
    return OK;
}

/* ---- status LED and buzzer: what they do is reported in the log ---- */
static const char *colors[] = { "black", "red", "green", "yellow", "blue", "purple", "turquoise", "white" };

int SetStatusLEDSettings(unsigned char active, TPSAStatusLEDSettings settings)
{
    NEED_CONNECTION();
    FAIL_IF(settings.Color > 7 || (settings.Usage != 2 && settings.Usage != 3), INVALID_ARGUMENT, "invalid LED colour or usage");
    leds[active != 0] = settings;
    return OK;
}

int GetStatusLEDSettings(unsigned char active, TPSAStatusLEDSettings *settings)
{
    NEED_CONNECTION();
    *settings = leds[active != 0];
    return OK;
}

int UseStatusLED(unsigned char active)
{
    TPSAStatusLEDSettings *s = &leds[active != 0];
    NEED_CONNECTION();
    if (s->Enabled)
        logf_(L_INFO, __func__, "status LED %s %s (%s)", s->Usage == 3 ? "flashing" : "permanent", colors[s->Color], active ? "active" : "inactive");
    else
        logf_(L_INFO, __func__, "status LED off (%s)", active ? "active" : "inactive");
    return OK;
}

int SetExtStatusLED(uint8_t color)
{
    NEED_CONNECTION();
    FAIL_IF(color > 7, INVALID_ARGUMENT, "invalid LED colour");
    logf_(L_INFO, __func__, "external status LED %s", colors[color]);
    return OK;
}

int SetBuzzerSettings2(TPSABuzzerSettings2 settings)
{
    NEED_CONNECTION();
    FAIL_IF(settings.Volume > 100 || settings.Duration <= 0 || settings.HighTime < 0 || settings.LowTime < 0
            || (long)settings.HighTime + settings.LowTime > 1000000, INVALID_ARGUMENT, "invalid buzzer settings");
    buzzer = settings;
    return OK;
}

int GetBuzzerSettings2(TPSABuzzerSettings2 *settings)
{
    NEED_CONNECTION();
    *settings = buzzer;
    return OK;
}

int UseBuzzer(void)
{
    NEED_CONNECTION();
    logf_(L_INFO, __func__, "buzzer %d%% for %d ms (high %d us, low %d us)", buzzer.Volume, buzzer.Duration, buzzer.HighTime, buzzer.LowTime);
    return OK;
}

/* ---- scanning ---- */
static uint32_t light_flags(int light)
{
    return light == IR ? scanSettings.ir : light == VIS ? scanSettings.vis : light == UV ? scanSettings.uvOnly : scanSettings.uv3;
}

int SetScanSettingsEx(TPSAScanSettingsEx settings)
{
    int w, h, ppm;
    NEED_CONNECTION();
    FAIL_IF(!resolution_info((int)settings.resolution, &w, &h, &ppm), INVALID_ARGUMENT, "unsupported resolution");
    scanSettings = settings;
    return OK;
}

int GetScanSettingsEx(TPSAScanSettingsEx *settings)
{
    NEED_CONNECTION();
    *settings = scanSettings;
    return OK;
}

int SetExposureFactor(int light, double factor)
{
    NEED_CONNECTION();
    FAIL_IF(light < 0 || light >= LIGHTS || !(factor > 0 && factor <= 4), INVALID_ARGUMENT, "invalid light source or factor");
    exposure[light] = factor;
    return OK;
}

int IsDocumentPresent(unsigned char *present)
{
    NEED_CONNECTION();
    *present = (unsigned char)page_present();
    return OK;
}

int Scan(void)
{
    int any = 0, x0, y0, x1 = -1, y1 = -1;
    unsigned char *page;
    size_t n;
    NEED_CONNECTION();
    for (int l = 0; l < LIGHTS; l++)
        any |= light_flags(l) & 1;
    FAIL_IF(!any, INVALID_ARGUMENT, "no light source enabled");
    resolution_info((int)scanSettings.resolution, &scanW, &scanH, &scanPpm);
    page = see_page(scanW, scanH);
    n = (size_t)scanW * scanH;
    for (int l = 0; l < LIGHTS; l++) {
        free(scanImage[l]);
        scanImage[l] = NULL;
        if (light_flags(l) & 1)
            light_view(page, scanImage[l] = malloc(n * 3), n, l, exposure[l]);
    }
    /* the document is what stands out from the dark glass */
    x0 = scanW; y0 = scanH;
    for (int y = 0; y < scanH; y++)
        for (int x = 0; x < scanW; x++) {
            unsigned char *p = page + ((size_t)y * scanW + x) * 3;
            if (p[0] > 32 || p[1] > 32 || p[2] > 32) {
                if (x < x0) x0 = x;
                if (x > x1) x1 = x;
                if (y < y0) y0 = y;
                if (y > y1) y1 = y;
            }
        }
    free(page);
    hasBox = x1 >= 0;
    boxX = x0; boxY = y0; boxW = x1 - x0 + 1; boxH = y1 - y0 + 1;
    motion = 0;
    if (hasBox) {
        double cx = boxX + boxW / 2.0, cy = boxY + boxH / 2.0;
        if (prevCx >= 0)
            motion = hypot(cx - prevCx, cy - prevCy);
        prevCx = cx; prevCy = cy;
    } else
        prevCx = -1;
    free(scanMrz); free(scanBarcode);
    scanMrz = hasBox ? read_text("STUB_MRZ") : NULL;
    scanBarcode = hasBox ? read_text("STUB_BARCODE") : NULL;
    uvResult[0] = uvResult[1] = uvResult[2] = 2;
    scanned = 1;
    logf_(L_INFO, __func__, "scanned %dx%d, %s", scanW, scanH, hasBox ? "document found" : "no document");
    return OK;
}

int ResetScan(void)
{
    NEED_CONNECTION();
    scanned = 0;
    return OK;
}

int GetCurrentPixelDensity(int *x, int *y)
{
    int w, h;
    NEED_CONNECTION();
    if (!scanned)
        resolution_info((int)scanSettings.resolution, &w, &h, &scanPpm);
    *x = *y = scanPpm;
    return OK;
}

int EstimateDocumentMotion(int light, double *delta)
{
    NEED_CONNECTION();
    FAIL_IF(light < 0 || light >= LIGHTS || !scanned || !scanImage[light], FAIL, "light source not scanned");
    *delta = motion;
    return OK;
}

/* the part of the scan a clipping asks for: the document, its MRZ zone (bottom quarter) or
   its face (left third of the upper three quarters) */
static int region(int clip, int *x, int *y, int *w, int *h)
{
    *x = 0; *y = 0; *w = scanW; *h = scanH;
    if (clip == CLIP_NONE)
        return 1;
    if (!hasBox)
        return 0;
    *x = boxX; *y = boxY; *w = boxW; *h = boxH;
    if (clip == CLIP_MRZ) { *y = boxY + boxH * 3 / 4; *h = boxH - boxH * 3 / 4; }
    if (clip == CLIP_FACE) { *w = boxW * 35 / 100; *h = boxH * 3 / 4; }
    return *w > 0 && *h > 0;
}

static int prepW, prepH;
static unsigned char *encoded;
static size_t encodedSize;

static int prepare(int light, int optimize, int clip, const char *function)
{
    int x, y, w, h, lo = 255, hi = 0;
    if (!connected)
        return fail(NOT_CONNECTED, function, "device not connected");
    if (light < 0 || light >= LIGHTS || !scanned || !scanImage[light])
        return fail(FAIL, function, "light source not scanned");
    if (!region(clip, &x, &y, &w, &h))
        return fail(FAIL, function, "no document found");
    free(prepared);
    prepared = malloc((size_t)w * h * 3);
    preparedSize = (size_t)w * h * 3;
    for (int r = 0; r < h; r++)
        memcpy(prepared + (size_t)r * w * 3, scanImage[light] + ((size_t)(y + r) * scanW + x) * 3, (size_t)w * 3);
    for (size_t i = 0; optimize && i < preparedSize; i++) {
        if (prepared[i] < lo) lo = prepared[i];
        if (prepared[i] > hi) hi = prepared[i];
    }
    for (size_t i = 0; optimize && hi > lo && i < preparedSize; i++) /* best: stretch to the full range */
        prepared[i] = (unsigned char)((prepared[i] - lo) * 255 / (hi - lo));
    prepW = w;
    prepH = h;
    return OK;
}

static void put32(unsigned char *p, uint32_t v) { p[0] = v; p[1] = v >> 8; p[2] = v >> 16; p[3] = v >> 24; }
static void put32be(unsigned char *p, uint32_t v) { p[0] = v >> 24; p[1] = v >> 16; p[2] = v >> 8; p[3] = v; }

static void encode_bmp(void)
{
    size_t stride = ((size_t)prepW * 3 + 3) & ~(size_t)3;
    unsigned char *b;
    encodedSize = 54 + stride * prepH;
    free(encoded);
    encoded = b = calloc(encodedSize, 1);
    b[0] = 'B'; b[1] = 'M'; put32(b + 2, encodedSize); put32(b + 10, 54); put32(b + 14, 40);
    put32(b + 18, prepW); put32(b + 22, prepH); b[26] = 1; b[28] = 24; put32(b + 34, stride * prepH);
    put32(b + 38, scanPpm); put32(b + 42, scanPpm);
    for (int y = 0; y < prepH; y++)
        for (int x = 0; x < prepW; x++) {
            unsigned char *s = prepared + ((size_t)y * prepW + x) * 3, *d = b + 54 + (size_t)(prepH - 1 - y) * stride + x * 3;
            d[0] = s[2]; d[1] = s[1]; d[2] = s[0];
        }
}

static uint32_t crc32_(const unsigned char *p, size_t n)
{
    uint32_t c = 0xFFFFFFFFu;
    for (size_t i = 0; i < n; i++) {
        c ^= p[i];
        for (int k = 0; k < 8; k++)
            c = c & 1 ? 0xEDB88320u ^ (c >> 1) : c >> 1;
    }
    return ~c;
}

static unsigned char *png_chunk(unsigned char *p, const char *type, const unsigned char *data, size_t n)
{
    put32be(p, n);
    memcpy(p + 4, type, 4);
    if (n)
        memcpy(p + 8, data, n);
    put32be(p + 8 + n, crc32_(p + 4, n + 4));
    return p + 12 + n;
}

/* PNG with stored (uncompressed) deflate blocks */
static void encode_png(void)
{
    size_t row = (size_t)prepW * 3 + 1, raw = row * prepH, blocks = raw / 65535 + 1, zn = 2 + raw + 5 * blocks + 4;
    unsigned char ihdr[13] = { 0 }, *z = malloc(zn), *q = z, *p;
    uint32_t a = 1, b = 0;
    *q++ = 0x78; *q++ = 0x01;
    for (size_t done = 0; done < raw || done == 0;) {
        size_t n = raw - done < 65535 ? raw - done : 65535;
        *q++ = done + n == raw; *q++ = n; *q++ = n >> 8; *q++ = ~n; *q++ = ~n >> 8;
        for (size_t i = done; i < done + n; i++) {
            unsigned char v = i % row == 0 ? 0 : prepared[(i / row) * prepW * 3 + i % row - 1];
            *q++ = v;
            a = (a + v) % 65521; b = (b + a) % 65521;
        }
        if ((done += n) == raw) break;
    }
    put32be(q, b << 16 | a); q += 4;
    put32be(ihdr, prepW); put32be(ihdr + 4, prepH); ihdr[8] = 8; ihdr[9] = 2;
    free(encoded);
    encoded = p = malloc(8 + 25 + 12 + (q - z) + 12);
    memcpy(p, "\x89PNG\r\n\x1a\n", 8);
    p = png_chunk(png_chunk(png_chunk(p + 8, "IHDR", ihdr, 13), "IDAT", z, q - z), "IEND", NULL, 0);
    encodedSize = p - encoded;
    free(z);
}

static void encode_jpeg(int quality)
{
    unsigned char *out;
    unsigned long n;
    stub_jpeg_encode(prepared, prepW, prepH, prepW * 3, JCS_RGB, quality, &out, &n);
    free(encoded);
    encoded = out;
    encodedSize = n;
}

static int copy_out(void *buffer, size_t size, const void *data, size_t n, const char *function)
{
    if (!data)
        return fail(FAIL, function, "nothing prepared");
    if (size < n)
        return fail(BUFFER_SIZE, function, "buffer too small");
    memcpy(buffer, data, n);
    return OK;
}

#define RAW(name, clip) \
    int name(int light, int optimize, int *w, int *h, int *bpp, size_t *size) { \
        int r = prepare(light, optimize, clip, #name); \
        if (r == OK) { *w = prepW; *h = prepH; *bpp = 24; *size = preparedSize; } \
        return r; }
#define ENCODED(name, clip, encode, ...) \
    int name(int light, int optimize, __VA_ARGS__ size_t *size) { \
        int r = prepare(light, optimize, clip, #name); \
        if (r == OK) { encode; *size = encodedSize; } \
        return r; }
RAW(PrepareRawImage, CLIP_NONE)
RAW(PrepareRawClippedDocumentImage, CLIP_DOC)
RAW(PrepareRawFacialImage, CLIP_FACE)
RAW(PrepareRawClippedMrzImage, CLIP_MRZ)
ENCODED(PrepareBmpImage, CLIP_NONE, encode_bmp())
ENCODED(PrepareBmpClippedDocumentImage, CLIP_DOC, encode_bmp())
ENCODED(PrepareBmpFacialImage, CLIP_FACE, encode_bmp())
ENCODED(PrepareBmpClippedMrzImage, CLIP_MRZ, encode_bmp())
ENCODED(PreparePngImage, CLIP_NONE, encode_png(), short level,)
ENCODED(PreparePngClippedDocumentImage, CLIP_DOC, encode_png(), short level,)
ENCODED(PreparePngFacialImage, CLIP_FACE, encode_png(), short level,)
ENCODED(PreparePngClippedMrzImage, CLIP_MRZ, encode_png(), short level,)
ENCODED(PrepareJpegImage, CLIP_NONE, encode_jpeg(quality), short quality,)
ENCODED(PrepareJpegClippedDocumentImage, CLIP_DOC, encode_jpeg(quality), short quality,)
ENCODED(PrepareJpegFacialImage, CLIP_FACE, encode_jpeg(quality), short quality,)
ENCODED(PrepareJpegClippedMrzImage, CLIP_MRZ, encode_jpeg(quality), short quality,)

int GetRawImage(void *buffer, size_t size) { return copy_out(buffer, size, prepared, preparedSize, __func__); }
int GetBmpImage(void *buffer, size_t size) { return copy_out(buffer, size, encoded, encodedSize, __func__); }
int GetPngImage(void *buffer, size_t size) { return copy_out(buffer, size, encoded, encodedSize, __func__); }
int GetJpegImage(void *buffer, size_t size) { return copy_out(buffer, size, encoded, encodedSize, __func__); }

int GetClippedDocumentShape(int *shape)
{
    static const double sizes[3][2] = { { 85.6, 54 }, { 105, 74 }, { 125, 88 } }; /* ID-1, ID-2, ID-3 */
    double w = boxW * 1000.0 / scanPpm, h = boxH * 1000.0 / scanPpm;
    NEED_CONNECTION();
    FAIL_IF(!scanned, FAIL, "no scan");
    *shape = hasBox ? 9999 : 0;
    for (int i = 0; hasBox && i < 3; i++)
        if (fabs(w - sizes[i][0]) < sizes[i][0] * 0.08 && fabs(h - sizes[i][1]) < sizes[i][1] * 0.08)
            *shape = i + 1;
    return OK;
}

int GetClippedDocumentSizeMillimeters(double *w, double *h)
{
    NEED_CONNECTION();
    FAIL_IF(!scanned || !hasBox, FAIL, "no document scanned");
    *w = boxW * 1000.0 / scanPpm;
    *h = boxH * 1000.0 / scanPpm;
    return OK;
}

/* ---- checks on the scan ---- */
static double region_mean(const unsigned char *img, int clip, int *ok)
{
    int x, y, w, h;
    double sum = 0;
    if (!(*ok = img && region(clip, &x, &y, &w, &h)))
        return 0;
    for (int r = y; r < y + h; r++)
        for (int c = x; c < x + w; c++) {
            const unsigned char *p = img + ((size_t)r * scanW + c) * 3;
            sum += p[0] > p[1] ? (p[0] > p[2] ? p[0] : p[2]) : (p[1] > p[2] ? p[1] : p[2]);
        }
    return sum / ((double)w * h);
}

static const int testClip[3] = { CLIP_DOC, CLIP_MRZ, CLIP_FACE };

int UvDullnessTestSetEnabled(int test, unsigned char enabled)
{
    NEED_CONNECTION();
    FAIL_IF(test < 0 || test > 2, INVALID_ARGUMENT, "unknown test");
    uvTestEnabled[test] = enabled;
    return OK;
}

int UvDullnessTestGetEnabled(int test, unsigned char *enabled)
{
    NEED_CONNECTION();
    FAIL_IF(test < 0 || test > 2, INVALID_ARGUMENT, "unknown test");
    *enabled = (unsigned char)uvTestEnabled[test];
    return OK;
}

/* UV dull: the area does not glow under UV light (mean below 40) */
int UvDullnessTestPerform(void)
{
    NEED_CONNECTION();
    FAIL_IF(!scanned || !scanImage[UV], FAIL, "no UV scan");
    for (int t = 0; t < 3; t++) {
        int ok;
        double mean = region_mean(scanImage[UV], testClip[t], &ok);
        uvResult[t] = !uvTestEnabled[t] || !ok ? 2 : mean < 40 ? 1 : 0;
    }
    return OK;
}

int UvDullnessTestGetResult(int test, int *result)
{
    NEED_CONNECTION();
    FAIL_IF(test < 0 || test > 2, INVALID_ARGUMENT, "unknown test");
    *result = uvResult[test];
    return OK;
}

int UvDullnessTestGetOverallResult(int *result)
{
    NEED_CONNECTION();
    *result = 2;
    for (int t = 0; t < 3; t++)
        if (uvResult[t] != 2 && *result != 0)
            *result = uvResult[t];
    return OK;
}

int CheckUvDullness(unsigned char *dull)
{
    int ok;
    double mean;
    NEED_CONNECTION();
    FAIL_IF(!scanned || !scanImage[UV], FAIL, "no UV scan");
    mean = region_mean(scanImage[UV], CLIP_DOC, &ok);
    FAIL_IF(!ok, FAIL, "no document found");
    *dull = mean < 40;
    return OK;
}

/* B900 ink stays dark under infrared light: dark pixels in the MRZ zone of the IR image */
int CheckB900Ink(unsigned char *detected)
{
    int x, y, w, h;
    long dark = 0;
    NEED_CONNECTION();
    FAIL_IF(!scanned || !scanImage[IR], FAIL, "no infrared scan");
    FAIL_IF(!region(CLIP_MRZ, &x, &y, &w, &h), FAIL, "no document found");
    for (int r = y; r < y + h; r++)
        for (int c = x; c < x + w; c++)
            dark += scanImage[IR][((size_t)r * scanW + c) * 3] < 80;
    *detected = dark * 200 > (long)w * h;
    return OK;
}

/* ---- ambient light and thumbnail: a fresh look at the glass ---- */
static double saturated(const unsigned char *img, size_t pixels, int channels)
{
    size_t n = 0;
    for (size_t i = 0; i < pixels; i++) {
        int all = 1;
        for (int c = 0; c < channels; c++)
            all &= img[i * channels + c] >= 250;
        n += all;
    }
    return pixels ? (double)n / pixels : 0;
}

int AmbientLightAnalyze(uint32_t resolution, int light)
{
    int w, h, ppm;
    unsigned char *page, *view;
    NEED_CONNECTION();
    FAIL_IF(!resolution_info((int)resolution, &w, &h, &ppm) || light < 0 || light >= LIGHTS, INVALID_ARGUMENT, "invalid resolution or light source");
    page = see_page(w, h);
    light_view(page, view = malloc((size_t)w * h * 3), (size_t)w * h, light, exposure[light]);
    ambientArtifacts = saturated(view, (size_t)w * h, 3);
    free(page);
    free(view);
    return OK;
}

int AmbientLightEstimateArtifacts(double *proportion)
{
    NEED_CONNECTION();
    FAIL_IF(ambientArtifacts < 0, FAIL, "no ambient light analysis");
    *proportion = ambientArtifacts;
    return OK;
}

int ThumbnailSetExposureFactor(double factor)
{
    NEED_CONNECTION();
    FAIL_IF(!(factor > 0 && factor <= 4), INVALID_ARGUMENT, "invalid factor");
    thumbExposure = factor;
    return OK;
}

int ThumbnailGetResolutionInfo(int *w, int *h, int *ppmX, int *ppmY)
{
    NEED_CONNECTION();
    *w = 972 / 8; *h = 550 / 8; *ppmX = *ppmY = 7874 / 8;
    return OK;
}

int ThumbnailRequest(int *w, int *h, size_t *size)
{
    int ppmX, ppmY;
    unsigned char *page;
    NEED_CONNECTION();
    ThumbnailGetResolutionInfo(&thumbW, &thumbH, &ppmX, &ppmY);
    page = see_page(thumbW, thumbH);
    free(thumb);
    thumb = malloc((size_t)thumbW * thumbH);
    for (int i = 0; i < thumbW * thumbH; i++)
        thumb[i] = (unsigned char)clamp((page[i * 3] * 0.299 + page[i * 3 + 1] * 0.587 + page[i * 3 + 2] * 0.114) * thumbExposure);
    thumbArtifacts = saturated(thumb, (size_t)thumbW * thumbH, 1);
    free(page);
    *w = thumbW; *h = thumbH; *size = (size_t)thumbW * thumbH;
    return OK;
}

int ThumbnailGetImage(unsigned char *buffer, size_t size)
{
    NEED_CONNECTION();
    return copy_out(buffer, size, thumb, (size_t)thumbW * thumbH, __func__);
}

int ThumbnailAmbientEstimateArtifacts(double *proportion)
{
    NEED_CONNECTION();
    FAIL_IF(!thumb, FAIL, "no thumbnail");
    *proportion = thumbArtifacts;
    return OK;
}

/* ---- readers: OCR (MRZ), barcode, MSR ---- */
static char *deviceMrz, *barcodeOut, *msrOut;

int ReadOcrPc(int *result, size_t *size)
{
    NEED_CONNECTION();
    FAIL_IF(!scanned, FAIL, "no scan");
    *result = !hasBox ? 1 : scanMrz ? 4 : 2;
    *size = scanMrz ? strlen(scanMrz) + 1 : 0;
    return OK;
}

int GetOcrOutputPc(char *buffer, size_t size)
{
    NEED_CONNECTION();
    return copy_out(buffer, size, scanMrz, scanMrz ? strlen(scanMrz) + 1 : 0, __func__);
}

int ReadOcrDevice(int *result, size_t *size)
{
    NEED_CONNECTION();
    free(deviceMrz);
    deviceMrz = page_present() ? read_text("STUB_MRZ") : NULL;
    *result = !page_present() ? 1 : deviceMrz ? 4 : 2;
    *size = deviceMrz ? strlen(deviceMrz) + 1 : 0;
    return OK;
}

int GetOcrOutputDevice(char *buffer, size_t size)
{
    NEED_CONNECTION();
    return copy_out(buffer, size, deviceMrz, deviceMrz ? strlen(deviceMrz) + 1 : 0, __func__);
}

int ReadBarcodePc(unsigned char *found, size_t *size)
{
    NEED_CONNECTION();
    FAIL_IF(!scanned, FAIL, "no scan");
    *found = scanBarcode != NULL;
    *size = scanBarcode ? strlen(scanBarcode) : 0;
    return OK;
}

int GetBarcodeOutputPc(unsigned char *buffer, size_t size)
{
    NEED_CONNECTION();
    return copy_out(buffer, size, scanBarcode, scanBarcode ? strlen(scanBarcode) : 0, __func__);
}

/* takes the oldest barcode read by the device from its queue */
int ReadBarcode(unsigned char *found, int *length, size_t *size)
{
    NEED_CONNECTION();
    pthread_mutex_lock(&lock);
    look_readers();
    free(barcodeOut);
    barcodeOut = barcodeCount ? barcodes[0] : NULL;
    if (barcodeCount)
        memmove(barcodes, barcodes + 1, --barcodeCount * sizeof(*barcodes));
    pthread_mutex_unlock(&lock);
    *found = barcodeOut != NULL;
    *length = barcodeOut ? (int)strlen(barcodeOut) : 0;
    *size = (size_t)*length;
    return OK;
}

int GetBarcodeOutput(unsigned char *buffer, size_t size)
{
    NEED_CONNECTION();
    return copy_out(buffer, size, barcodeOut, barcodeOut ? strlen(barcodeOut) : 0, __func__);
}

int SetBarcodeQueueSize(int size)
{
    NEED_CONNECTION();
    FAIL_IF(size < 1 || size > 16, INVALID_ARGUMENT, "queue size must be 1 to 16");
    pthread_mutex_lock(&lock);
    barcodeQueueSize = size;
    while (barcodeCount > size) {
        free(barcodes[0]);
        memmove(barcodes, barcodes + 1, --barcodeCount * sizeof(*barcodes));
    }
    pthread_mutex_unlock(&lock);
    return OK;
}

int ReadMsr(unsigned char *found, int *length, size_t *size)
{
    NEED_CONNECTION();
    pthread_mutex_lock(&lock);
    look_readers();
    free(msrOut);
    msrOut = msr;
    msr = NULL;
    pthread_mutex_unlock(&lock);
    *found = msrOut != NULL;
    *length = msrOut ? (int)strlen(msrOut) : 0;
    *size = (size_t)*length;
    return OK;
}

int GetMsrOutput(unsigned char *buffer, size_t size)
{
    NEED_CONNECTION();
    return copy_out(buffer, size, msrOut, msrOut ? strlen(msrOut) : 0, __func__);
}

/* ---- display: what it shows is reported in the log ---- */
int GetDisplayDimensions(uint32_t *w, uint32_t *h)
{
    NEED_CONNECTION();
    *w = DISPLAY_W;
    *h = DISPLAY_H;
    return OK;
}

static Slot *find_slot(uint32_t page, uint32_t pos)
{
    for (int i = 0; i < 32; i++)
        if (slots[i].data && slots[i].page == page && slots[i].pos == pos)
            return &slots[i];
    return NULL;
}

#define CHECK_IMAGE(img, w, h) FAIL_IF(!(img) || (w) == 0 || (h) == 0 || (w) > DISPLAY_W || (h) > DISPLAY_H, INVALID_ARGUMENT, "image does not fit the display")

int StoreDisplayImage(uint32_t page, uint32_t pos, const unsigned char *image, uint32_t w, uint32_t h)
{
    Slot *s;
    NEED_CONNECTION();
    CHECK_IMAGE(image, w, h);
    if (!(s = find_slot(page, pos)))
        for (int i = 0; i < 32 && !s; i++)
            if (!slots[i].data)
                s = &slots[i];
    FAIL_IF(!s, FAIL, "display image memory full");
    free(s->data);
    s->data = malloc((size_t)w * h * 3);
    memcpy(s->data, image, (size_t)w * h * 3);
    s->page = page; s->pos = pos; s->w = w; s->h = h;
    logf_(L_INFO, __func__, "image %ux%u stored at page %u position %u", w, h, page, pos);
    return OK;
}

int ShowDisplayImage(uint32_t page, uint32_t pos)
{
    Slot *s;
    NEED_CONNECTION();
    if (page == 0 && pos == 0 && !find_slot(page, pos)) {
        logf_(L_INFO, __func__, "display shows its start screen");
        return OK;
    }
    FAIL_IF(!(s = find_slot(page, pos)), FAIL, "no image stored at this page and position");
    logf_(L_INFO, __func__, "display shows image %ux%u of page %u position %u", s->w, s->h, page, pos);
    return OK;
}

int ClearDisplayImage(uint32_t page, uint32_t pos)
{
    Slot *s;
    NEED_CONNECTION();
    if ((s = find_slot(page, pos))) {
        free(s->data);
        s->data = NULL;
    }
    logf_(L_INFO, __func__, "image of page %u position %u cleared", page, pos);
    return OK;
}

int ShowDisplayImageNoStore(const unsigned char *image, uint32_t w, uint32_t h)
{
    NEED_CONNECTION();
    CHECK_IMAGE(image, w, h);
    logf_(L_INFO, __func__, "display shows image %ux%u", w, h);
    return OK;
}

int SetDisplayText(const char *text)
{
    NEED_CONNECTION();
    logf_(L_INFO, __func__, "display shows text \"%s\"", text ? text : "");
    return OK;
}

int ShowDisplayImageAndText(uint32_t page, uint32_t pos, const char *text)
{
    Slot *s;
    NEED_CONNECTION();
    FAIL_IF(!(s = find_slot(page, pos)), FAIL, "no image stored at this page and position");
    logf_(L_INFO, __func__, "display shows image %ux%u of page %u position %u with text \"%s\"", s->w, s->h, page, pos, text ? text : "");
    return OK;
}

int ShowDisplayImageNoStoreAndText(const unsigned char *image, uint32_t w, uint32_t h, const char *text)
{
    NEED_CONNECTION();
    CHECK_IMAGE(image, w, h);
    logf_(L_INFO, __func__, "display shows image %ux%u with text \"%s\"", w, h, text ? text : "");
    return OK;
}

int SetDisplayFont(const unsigned char *data, uint32_t size)
{
    NEED_CONNECTION();
    FAIL_IF(!data || size == 0, INVALID_ARGUMENT, "empty font");
    free(font);
    memcpy(font = malloc(size), data, size);
    logf_(L_INFO, __func__, "display font of %u bytes stored", size);
    return OK;
}

/* ---- licences: the stand-in holds no key and refuses ---- */
int LicenseStore(const char *text) { return fail(FAIL, __func__, "licence refused: no licence key"); }
int LicenseRetrieveSize(const char *serial, int *size) { *size = 0; return fail(FAIL, __func__, "no licence stored"); }
int LicenseRetrieve(const char *serial, char *buffer, int size) { return fail(FAIL, __func__, "no licence stored"); }
int LicenseRemove(const char *serial) { return fail(FAIL, __func__, "no licence stored"); }
int LicenseExists(const char *serial, int *exists) { *exists = 0; return OK; }
int LicenseGetCount(int *count) { *count = 0; return OK; }
int LicenseGetGuidSize(int index, int *size) { *size = 0; return fail(INVALID_ARGUMENT, __func__, "no licence at this index"); }
int LicenseGetGuid(int index, char *buffer, int size) { return fail(INVALID_ARGUMENT, __func__, "no licence at this index"); }

/* ---- events: while connected or while a plug handler is set, a watcher thread looks at what the
   device sees and raises the events on each change. A thread that called a handler ends (a fresh
   one goes on): Mono waits at exit for each thread that has run managed code, and unloads its
   domains only without them. */
typedef void (*TOnPlug)(unsigned char plugged);
typedef void (*TOnDocument)(int *mode);
typedef void (*TOnSignal)(void);
typedef void (*TOnTouch)(int down, float x, float y);
static TOnPlug onPlug;
static TOnDocument onDocument;
static TOnSignal onRemove, onOcr, onBarcode, onMsr;
static TOnTouch onTouch;
static int plugged;
static float touchX, touchY;

void SetupOnDevicePlugCallback(TOnPlug cb) { onPlug = cb; start_watcher(); }
void SetupOnDocumentCallback(TOnDocument cb) { onDocument = cb; start_watcher(); }
void SetupOnDocumentRemoveCallback(TOnSignal cb) { onRemove = cb; start_watcher(); }
void SetupOnOcrCallback(TOnSignal cb) { onOcr = cb; start_watcher(); }
void SetupOnBarcodeCallback(TOnSignal cb) { onBarcode = cb; start_watcher(); }
void SetupOnMsrCallback(TOnSignal cb) { onMsr = cb; start_watcher(); }
void SetupOnTouchDisplayCallback(TOnTouch cb) { onTouch = cb; start_watcher(); }

/* 1 when the setting differs from the value last seen (which it then becomes) */
static int changed(const char *name, char **seen)
{
    const char *v = getenv(name);
    if (v && !*v)
        v = NULL;
    if ((!v && !*seen) || (v && *seen && !strcmp(v, *seen)))
        return 0;
    free(*seen);
    *seen = v ? strdup(v) : NULL;
    return 1;
}

/* The barcode and magnetic stripe readers and the touch screen: takes in what was presented
   since the last look (with the lock held). Bit 1: new barcode, 2: new swipe, 4: touch down, 8: up. */
static int look_readers(void)
{
    int found = 0;
    if (changed("STUB_BARCODE", &seenBarcode) && seenBarcode) {
        char *data = read_text("STUB_BARCODE");
        if (data) {
            if (barcodeCount == barcodeQueueSize) { /* a full queue drops its oldest */
                free(barcodes[0]);
                memmove(barcodes, barcodes + 1, --barcodeCount * sizeof(*barcodes));
            }
            barcodes[barcodeCount++] = data;
            found |= 1;
        }
    }
    if (changed("STUB_MSR", &seenMsr) && seenMsr) {
        char *data = read_text("STUB_MSR");
        if (data) {
            free(msr);
            msr = data;
            found |= 2;
        }
    }
    if (changed("STUB_TOUCH", &seenTouch))
        found |= seenTouch && sscanf(seenTouch, "%f,%f", &touchX, &touchY) == 2 ? 4 : 8;
    return found;
}

static volatile int unloading;

static void *watch(void *arg)
{
    int called = 0;
    pthread_detach(pthread_self());
    for (;;) {
        int p, doc, found;
        usleep(10000);
        pthread_mutex_lock(&lock);
        if (unloading || called || (!onPlug && !connected)) {
            /* after a call a fresh thread goes on from what this one has seen */
            watching = !unloading && (onPlug || connected) && pthread_create(&watcher, NULL, watch, NULL) == 0;
            pthread_mutex_unlock(&lock);
            return NULL;
        }
        pthread_mutex_unlock(&lock);
        if ((p = stub_plugged(DEV)) != plugged) {
            TOnPlug cb = onPlug;
            plugged = p;
            if (cb) cb((unsigned char)p), called = 1;
        }
        if (!is_connected())
            continue;
        if ((doc = page_present()) != seenDocument) {
            seenDocument = doc;
            if (doc) {
                TOnDocument cb = onDocument;
                TOnSignal ocr = onOcr;
                char *mrz = read_text("STUB_MRZ");
                int mode = 0;
                if (cb) cb(&mode), called = 1;
                if (mrz && ocr) ocr(), called = 1;
                free(mrz);
            } else {
                TOnSignal cb = onRemove;
                if (cb) cb(), called = 1;
            }
        }
        pthread_mutex_lock(&lock);
        found = look_readers();
        pthread_mutex_unlock(&lock);
        {
            TOnSignal b = onBarcode, m = onMsr;
            TOnTouch t = onTouch;
            if ((found & 1) && b) b(), called = 1;
            if ((found & 2) && m) m(), called = 1;
            if ((found & 12) && t) t((found & 4) != 0, touchX, touchY), called = 1;
        }
    }
}

static void start_watcher(void)
{
    pthread_mutex_lock(&lock);
    if (!watching && !unloading && (onPlug || connected)) {
        plugged = stub_plugged(DEV);
        seenDocument = page_present();
        watching = pthread_create(&watcher, NULL, watch, NULL) == 0;
    }
    pthread_mutex_unlock(&lock);
}

/* the watcher ends before this library is unloaded (at exit) */
__attribute__((destructor)) static void stop_watcher(void)
{
    unloading = 1;
    for (int i = 0; i < 100 && watching; i++)
        usleep(1000);
}
