/* Stand-in for the PC/SC service winscard.dll (Windows signatures: LONG and DWORD are 32-bit,
   SCARDCONTEXT/SCARDHANDLE pointer-sized) with the maker's smart-card reader plugged: device "scr"
   in STUB_DEVICES, reader "CALREFEN GmbH SmartCard Reader 0". Not the maker's code.
   Escape commands (SCardControl, IOCTL_CCID_ESCAPE) FF 68 00 01/10/11 answer the firmware version,
   compile date and time, FF 68 00 13 reads an EEPROM value (key 0 production id, 1 serial number,
   2 PCB revision), FF 68 00 02 restarts the reader as the USB drive "CALREFEN_SC_R": the folder
   named by STUB_SCR_DRIVE (created then). While it is a drive, a CRP_00.BIN written there is taken
   as firmware (its "FirmwareVersion=x.y" text; CompileDate=/CompileTime= optional) and a DRP_00.DAT
   as configuration; the reader answers with the status file CRPSTA_n / DRPSTA_n (0: accepted,
   1: rejected). It stays a drive until it is unplugged (scr left out of STUB_DEVICES) or the
   process ends. Firmware version and configuration size/checksum are kept in the state
   (STUB_STATE_DIR, device "scr"). */
#include "common.h"
#include <pthread.h>
#include <unistd.h>
#include <dirent.h>
#include <errno.h>
#include <sys/stat.h>

typedef int32_t LONG;
typedef uint32_t DWORD;
typedef uintptr_t SCARDCONTEXT, SCARDHANDLE;

#define SCARD_S_SUCCESS 0
#define SCARD_E_INVALID_HANDLE ((LONG)0x80100003)
#define SCARD_E_INVALID_PARAMETER ((LONG)0x80100004)
#define SCARD_E_INSUFFICIENT_BUFFER ((LONG)0x80100008)
#define SCARD_E_UNKNOWN_READER ((LONG)0x80100009)
#define SCARD_E_NO_SMARTCARD ((LONG)0x8010000C)
#define SCARD_E_READER_UNAVAILABLE ((LONG)0x80100017)
#define SCARD_E_NO_READERS_AVAILABLE ((LONG)0x8010002E)
#define ERROR_INVALID_FUNCTION 1
#define SCARD_SHARE_DIRECT 3
#define IOCTL_CCID_ESCAPE ((0x31 << 16) | (3500 << 2))

#define DEVICE "scr"
#define READER "CALREFEN GmbH SmartCard Reader 0"

static pthread_mutex_t lock = PTHREAD_MUTEX_INITIALIZER;
static SCARDCONTEXT contexts[64];
static SCARDHANDLE card;          /* the one connection to the reader, 0: none */
static uintptr_t nextHandle = 0x1000;
static int driveMode;             /* 1: the reader is the USB drive */
static int watcherRunning;

/* The reader is powered while it is plugged; unplugging ends the drive mode. */
static int reader_present(void)
{
    if (!stub_plugged(DEVICE)) {
        driveMode = 0;
        card = 0;
        return 0;
    }
    return !driveMode;
}

static int valid_context(SCARDCONTEXT c)
{
    for (int i = 0; c && i < 64; i++)
        if (contexts[i] == c)
            return 1;
    return 0;
}

static void get_value(const char *key, const char *fallback, char *out, size_t n)
{
    if (!stub_state_get(DEVICE, key, out, n))
        snprintf(out, n, "%s", fallback);
}

/* ---- the USB drive ---- */

typedef struct { long long size, mtime; ino_t ino; int seen; } FileMark;
static FileMark firmwareMark, configMark;

static int mark_of(const char *path, FileMark *m)
{
    struct stat st;
    if (stat(path, &st) != 0)
        return 0;
    m->size = st.st_size;
    m->mtime = (long long)st.st_mtim.tv_sec * 1000000000LL + st.st_mtim.tv_nsec;
    m->ino = st.st_ino;
    m->seen = 1;
    return 1;
}

static void write_status(const char *dir, const char *prefix, int status)
{
    char path[1100];
    DIR *d = opendir(dir);
    struct dirent *e;
    FILE *f;
    while (d && (e = readdir(d)) != NULL)
        if (strncmp(e->d_name, prefix, strlen(prefix)) == 0) {
            snprintf(path, sizeof(path), "%s/%s", dir, e->d_name);
            unlink(path);
        }
    if (d)
        closedir(d);
    snprintf(path, sizeof(path), "%s/%s%d", dir, prefix, status);
    if ((f = fopen(path, "wb")) != NULL)
        fclose(f);
}

static uint32_t crc32(const unsigned char *p, long n)
{
    uint32_t c = 0xFFFFFFFFu;
    while (n-- > 0) {
        c ^= *p++;
        for (int k = 0; k < 8; k++)
            c = (c >> 1) ^ (0xEDB88320u & (0u - (c & 1)));
    }
    return ~c;
}

static void process_firmware(const char *dir, const char *path)
{
    long size;
    char version[64], value[64];
    unsigned char *data = stub_read_file(path, &size);
    int ok = data && stub_find_value(data, size, "FirmwareVersion", version, sizeof(version)) && strchr(version, '.');
    if (ok) {
        stub_state_set(DEVICE, "FirmwareVersion", version);
        if (stub_find_value(data, size, "CompileDate", value, sizeof(value)))
            stub_state_set(DEVICE, "FirmwareDate", value);
        if (stub_find_value(data, size, "CompileTime", value, sizeof(value)))
            stub_state_set(DEVICE, "FirmwareTime", value);
    }
    free(data);
    write_status(dir, "CRPSTA_", ok ? 0 : 1);
}

static void process_config(const char *dir, const char *path)
{
    long size;
    char value[32];
    unsigned char *data = stub_read_file(path, &size);
    int ok = data && size > 0;
    if (ok) {
        snprintf(value, sizeof(value), "%ld", size);
        stub_state_set(DEVICE, "ConfigSize", value);
        snprintf(value, sizeof(value), "%08X", crc32(data, size));
        stub_state_set(DEVICE, "ConfigCrc32", value);
    }
    free(data);
    write_status(dir, "DRPSTA_", ok ? 0 : 1);
}

/* Takes a file once it is new or changed and has kept its size for one round. */
static void watch_file(const char *dir, const char *name, FileMark *done, void (*process)(const char *, const char *))
{
    char path[1100];
    FileMark now, later;
    snprintf(path, sizeof(path), "%s/%s", dir, name);
    if (!mark_of(path, &now)) {
        done->seen = 0;
        return;
    }
    if (done->seen && now.size == done->size && now.mtime == done->mtime && now.ino == done->ino)
        return;
    usleep(200 * 1000);
    if (!mark_of(path, &later) || later.size != now.size || later.mtime != now.mtime)
        return;
    process(dir, path);
    *done = later;
}

static void *watcher(void *arg)
{
    const char *dir = getenv("STUB_SCR_DRIVE");
    (void)arg;
    for (;;) {
        pthread_mutex_lock(&lock);
        int active = driveMode && stub_plugged(DEVICE);
        if (!active)
            driveMode = watcherRunning = 0;
        pthread_mutex_unlock(&lock);
        if (!active)
            return NULL;
        watch_file(dir, "CRP_00.BIN", &firmwareMark, process_firmware);
        watch_file(dir, "DRP_00.DAT", &configMark, process_config);
        usleep(250 * 1000);
    }
}

static void make_dirs(const char *dir)
{
    char path[1024];
    snprintf(path, sizeof(path), "%s", dir);
    for (char *p = path + 1; *p; p++)
        if (*p == '/') {
            *p = 0;
            mkdir(path, 0777);
            *p = '/';
        }
    mkdir(path, 0777);
}

/* The reader restarts as the USB drive: the folder STUB_SCR_DRIVE; files already there count as
   processed. */
static void enter_drive_mode(void)
{
    const char *dir = getenv("STUB_SCR_DRIVE");
    char path[1100];
    pthread_t thread;
    driveMode = 1;
    card = 0;
    if (!dir || !*dir)
        return;   /* no folder for the drive: it never shows up */
    make_dirs(dir);
    snprintf(path, sizeof(path), "%s/CRP_00.BIN", dir);
    if (!mark_of(path, &firmwareMark))
        firmwareMark.seen = 0;
    snprintf(path, sizeof(path), "%s/DRP_00.DAT", dir);
    if (!mark_of(path, &configMark))
        configMark.seen = 0;
    if (!watcherRunning && pthread_create(&thread, NULL, watcher, NULL) == 0) {
        watcherRunning = 1;
        pthread_detach(thread);
    }
}

/* ---- escape commands ---- */

/* Answers one escape APDU into out (data then status word); returns the length. */
static DWORD escape(const unsigned char *in, DWORD inSize, unsigned char *out, int *goDrive)
{
    char value[128];
    DWORD n = 0;
    unsigned sw = 0x9000;
    if (inSize < 4 || in[0] != 0xFF || in[1] != 0x68)
        sw = 0x6E00;
    else switch (in[3]) {
    case 0x01:
        get_value("FirmwareVersion", "1.0", value, sizeof(value));
        n = (DWORD)strlen(value) + 1;
        memcpy(out, value, n);
        break;
    case 0x10:
        get_value("FirmwareDate", "2020-01-01", value, sizeof(value));
        n = (DWORD)strlen(value) + 1;
        memcpy(out, value, n);
        break;
    case 0x11:
        get_value("FirmwareTime", "00:00:00", value, sizeof(value));
        n = (DWORD)strlen(value) + 1;
        memcpy(out, value, n);
        break;
    case 0x13: {
        int32_t key;
        if (inSize < 9) {
            sw = 0x6700;
            break;
        }
        memcpy(&key, in + 5, 4);
        if (key == 0 || key == 1) {
            get_value(key == 0 ? "ProdId" : "SerialNo", key == 0 ? "P0300" : "SCR0000001", value, sizeof(value));
            n = (DWORD)strlen(value);
            memcpy(out, value, n);
        } else if (key == 2) {
            unsigned rev[3] = { 0, 1, 0 };
            get_value("PcbRev", "0.1.0", value, sizeof(value));
            sscanf(value, "%u.%u.%u", &rev[0], &rev[1], &rev[2]);
            for (n = 0; n < 3; n++)
                out[n] = (unsigned char)rev[n];
        } else
            sw = 0x6A88;
        break;
    }
    case 0x02:
        *goDrive = 1;
        break;
    default:
        sw = 0x6D00;
    }
    out[n++] = (unsigned char)(sw >> 8);
    out[n++] = (unsigned char)sw;
    return n;
}

/* ---- the PC/SC entry points ---- */

LONG SCardEstablishContext(DWORD dwScope, const void *pvReserved1, const void *pvReserved2, SCARDCONTEXT *phContext)
{
    (void)dwScope; (void)pvReserved1; (void)pvReserved2;
    if (!phContext)
        return SCARD_E_INVALID_PARAMETER;
    pthread_mutex_lock(&lock);
    for (int i = 0; i < 64; i++)
        if (!contexts[i]) {
            *phContext = contexts[i] = nextHandle++;
            pthread_mutex_unlock(&lock);
            return SCARD_S_SUCCESS;
        }
    pthread_mutex_unlock(&lock);
    return (LONG)0x80100006; /* SCARD_E_NO_MEMORY */
}

LONG SCardReleaseContext(SCARDCONTEXT hContext)
{
    LONG rc = SCARD_E_INVALID_HANDLE;
    pthread_mutex_lock(&lock);
    for (int i = 0; hContext && i < 64; i++)
        if (contexts[i] == hContext) {
            contexts[i] = 0;
            rc = SCARD_S_SUCCESS;
        }
    pthread_mutex_unlock(&lock);
    return rc;
}

/* mszReaders NULL: *pcchReaders gets the length the multi-string needs. */
LONG SCardListReadersA(SCARDCONTEXT hContext, const char *mszGroups, char *mszReaders, DWORD *pcchReaders)
{
    static const char list[] = READER "\0";   /* ends in two NULs */
    LONG rc = SCARD_S_SUCCESS;
    (void)mszGroups;
    if (!pcchReaders)
        return SCARD_E_INVALID_PARAMETER;
    pthread_mutex_lock(&lock);
    if (!valid_context(hContext))
        rc = SCARD_E_INVALID_HANDLE;
    else if (!reader_present())
        rc = SCARD_E_NO_READERS_AVAILABLE;
    else if (mszReaders && *pcchReaders < sizeof(list))
        rc = SCARD_E_INSUFFICIENT_BUFFER;
    else if (mszReaders)
        memcpy(mszReaders, list, sizeof(list));
    if (rc == SCARD_S_SUCCESS || rc == SCARD_E_INSUFFICIENT_BUFFER)
        *pcchReaders = sizeof(list);
    pthread_mutex_unlock(&lock);
    return rc;
}

/* No card sits in the reader: only a direct connection (for escape commands) is possible. */
LONG SCardConnectA(SCARDCONTEXT hContext, const char *szReader, DWORD dwShareMode, DWORD dwPreferredProtocols, SCARDHANDLE *phCard, DWORD *pdwActiveProtocol)
{
    LONG rc = SCARD_S_SUCCESS;
    (void)dwPreferredProtocols;
    if (!szReader || !phCard || !pdwActiveProtocol)
        return SCARD_E_INVALID_PARAMETER;
    pthread_mutex_lock(&lock);
    if (!valid_context(hContext))
        rc = SCARD_E_INVALID_HANDLE;
    else if (!reader_present() || strcmp(szReader, READER) != 0)
        rc = SCARD_E_UNKNOWN_READER;
    else if (dwShareMode != SCARD_SHARE_DIRECT)
        rc = SCARD_E_NO_SMARTCARD;
    else {
        *phCard = card = nextHandle++;
        *pdwActiveProtocol = 0;
    }
    pthread_mutex_unlock(&lock);
    return rc;
}

LONG SCardDisconnect(SCARDHANDLE hCard, DWORD dwDisposition)
{
    LONG rc = SCARD_S_SUCCESS;
    (void)dwDisposition;
    pthread_mutex_lock(&lock);
    if (hCard && hCard == card)
        card = 0;
    else if (!hCard || hCard >= nextHandle)
        rc = SCARD_E_INVALID_HANDLE;
    /* a handle the reader's restart ended is closed quietly */
    pthread_mutex_unlock(&lock);
    return rc;
}

LONG SCardControl(SCARDHANDLE hCard, DWORD dwControlCode, const void *lpInBuffer, DWORD cbInBufferSize, void *lpOutBuffer, DWORD cbOutBufferSize, DWORD *lpBytesReturned)
{
    unsigned char reply[300];
    DWORD n;
    int goDrive = 0;
    LONG rc = SCARD_S_SUCCESS;
    if (!lpInBuffer || !lpOutBuffer || !lpBytesReturned)
        return SCARD_E_INVALID_PARAMETER;
    pthread_mutex_lock(&lock);
    if (!reader_present() || !hCard || hCard != card)
        rc = hCard && hCard < nextHandle ? SCARD_E_READER_UNAVAILABLE : SCARD_E_INVALID_HANDLE;
    else if (dwControlCode != IOCTL_CCID_ESCAPE)
        rc = ERROR_INVALID_FUNCTION;
    else {
        n = escape(lpInBuffer, cbInBufferSize, reply, &goDrive);
        if (n > cbOutBufferSize)
            rc = SCARD_E_INSUFFICIENT_BUFFER;
        else {
            memcpy(lpOutBuffer, reply, n);
            *lpBytesReturned = n;
            if (goDrive)
                enter_drive_mode();
        }
    }
    pthread_mutex_unlock(&lock);
    return rc;
}
