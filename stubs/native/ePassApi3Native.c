/* Stand-in for the e-passport reader library ePassApi3Native.dll, both its handle API (EPass*)
   and its property-tree API (ePass*). Not the maker's code. It simulates:
   - the RFID readers of the page scanner ("pagescan" in STUB_DEVICES) and of the Icon scanner
     ("icon"), which take raw APDUs (each is appended as a hex line to STUB_RFID_LOG), answer 6700
     when the length is wrong, else 9000, and keep the ones they accept in the scanner's state
     (RfidApdus=<count>, RfidApdu<n>=<hex>);
   - the smart-card reader with a SAM card ("scr");
   - one document lying on the first RFID reader while $STUB_PASSPORT_DIR/DG1 exists. The chip's
     files are the files of that folder: DG1..DG16, COM, SOD, CVCA, CardAccess, CardSecurity, ATR;
     also DS (document signer certificate), CAN, MRZ (the MRZ printed on a driving licence: its
   presence makes the document a licence, whose DG3/DG4 need no terminal authentication).
   Formats: DG1 (passport) is 61{5F1F MRZ}; COM is 60{5F01 LDS version, 5F36 Unicode version,
   5C tag list}; images are 5F2E blocks (DG2, DG3, DG6...); CVCA is 42{reference}. SOD, certificates
   and text data groups (DG11, DG12, licence DG1..DG3) are "Key=value" lines. A signed text (SOD,
   certificate) ends in "Signature=<hex SHA-256 of signer certificate bytes + the text before it>";
   SOD holds "DG<n>=<hex SHA-256 of DG n>". A CV certificate's Key= is its key: the terminal proves
   it with SHA-256(key + challenge). Master lists hold certificates after "-----" lines. DG14 holds
   one chip authentication key per line (the key slots CA_Select chooses from). */
#include "common.h"
#include <stdarg.h>
#include <time.h>
#include <unistd.h>

/* ---------- SHA-256 ---------- */
static const uint32_t K[64] = {
    0x428a2f98,0x71374491,0xb5c0fbcf,0xe9b5dba5,0x3956c25b,0x59f111f1,0x923f82a4,0xab1c5ed5,0xd807aa98,0x12835b01,0x243185be,0x550c7dc3,
    0x72be5d74,0x80deb1fe,0x9bdc06a7,0xc19bf174,0xe49b69c1,0xefbe4786,0x0fc19dc6,0x240ca1cc,0x2de92c6f,0x4a7484aa,0x5cb0a9dc,0x76f988da,
    0x983e5152,0xa831c66d,0xb00327c8,0xbf597fc7,0xc6e00bf3,0xd5a79147,0x06ca6351,0x14292967,0x27b70a85,0x2e1b2138,0x4d2c6dfc,0x53380d13,
    0x650a7354,0x766a0abb,0x81c2c92e,0x92722c85,0xa2bfe8a1,0xa81a664b,0xc24b8b70,0xc76c51a3,0xd192e819,0xd6990624,0xf40e3585,0x106aa070,
    0x19a4c116,0x1e376c08,0x2748774c,0x34b0bcb5,0x391c0cb3,0x4ed8aa4a,0x5b9cca4f,0x682e6ff3,0x748f82ee,0x78a5636f,0x84c87814,0x8cc70208,
    0x90befffa,0xa4506ceb,0xbef9a3f7,0xc67178f2};
#define ROR(x, n) (((x) >> (n)) | ((x) << (32 - (n))))
static void sha_block(uint32_t *s, const unsigned char *p)
{
    uint32_t w[64], a[8], t1, t2;
    for (int i = 0; i < 64; i++)
        w[i] = i < 16 ? (uint32_t)p[4 * i] << 24 | p[4 * i + 1] << 16 | p[4 * i + 2] << 8 | p[4 * i + 3]
                      : (ROR(w[i - 2], 17) ^ ROR(w[i - 2], 19) ^ (w[i - 2] >> 10)) + w[i - 7] + (ROR(w[i - 15], 7) ^ ROR(w[i - 15], 18) ^ (w[i - 15] >> 3)) + w[i - 16];
    memcpy(a, s, sizeof(a));
    for (int i = 0; i < 64; i++) {
        t1 = a[7] + (ROR(a[4], 6) ^ ROR(a[4], 11) ^ ROR(a[4], 25)) + ((a[4] & a[5]) ^ (~a[4] & a[6])) + K[i] + w[i];
        t2 = (ROR(a[0], 2) ^ ROR(a[0], 13) ^ ROR(a[0], 22)) + ((a[0] & a[1]) ^ (a[0] & a[2]) ^ (a[1] & a[2]));
        memmove(a + 1, a, 7 * sizeof(uint32_t));
        a[4] += t1; a[0] = t1 + t2;
    }
    for (int i = 0; i < 8; i++) s[i] += a[i];
}
/* SHA-256 of a || b as lower-case hex (65 bytes). */
static void sha_hex(const void *a, long an, const void *b, long bn, char *hex)
{
    uint32_t s[8] = {0x6a09e667,0xbb67ae85,0x3c6ef372,0xa54ff53a,0x510e527f,0x9b05688c,0x1f83d9ab,0x5be0cd19};
    long n = an + bn, i;
    unsigned char *m = calloc(1, n + 72);
    memcpy(m, a, an); memcpy(m + an, b, bn);
    m[n] = 0x80;
    long total = (n + 9 + 63) / 64 * 64;
    for (i = 0; i < 8; i++) m[total - 1 - i] = (unsigned char)(((uint64_t)n * 8) >> (8 * i));
    for (i = 0; i < total; i += 64) sha_block(s, m + i);
    for (i = 0; i < 32; i++) sprintf(hex + 2 * i, "%02x", (s[i / 4] >> (24 - 8 * (i % 4))) & 0xff);
    free(m);
}

/* ---------- results, errors, logging ---------- */
enum { OK = 0, FAILED = 1, NOTSUP = 2, NOTINIT = 4, INVPARAM = 5, INVREF = 6, INSUFF = 8, NOTFOUND = 9, FILENOTFOUND = 10,
       WRITEFAILED = 11, DECODING = 12, ITEMEXISTS = 14, CARDERR = 20, SELECTFAILED = 35, NODEV = 201 };
/* the two APIs number these card errors differently */
#define E_NOFILE 25
#define E_DENIED 26
#define R_NOFILE 24
#define R_DENIED 25
enum { V_VALID = 0, V_INVALID = 1, V_NOTCHECKED = 2, V_UNKNOWN = 3 };

typedef int (*CustomFn)(void *ctx, void *map);
static void (*fwLog)(const char *);
static int fwOpts, fwInit, apiInit, paStore, taStore;
static CustomFn custom[5];
static void *customCtx[5];
static char lastError[512];

typedef struct node node;
static node *root(void);
static int64_t geti(node *m, const char *k);
static void log3(int level, const char *msg);

/* flag: the EPass logging option (2 operations, 4 authentication, 0x20000 APDUs); level: ePass LogLevel */
static void say(int flag, int level, const char *fmt, ...)
{
    char msg[512];
    va_list ap;
    va_start(ap, fmt);
    vsnprintf(msg, sizeof(msg), fmt, ap);
    va_end(ap);
    if (fwLog && (fwOpts & flag))
        fwLog(msg);
    log3(level, msg);
}

static int fail(int code, const char *fmt, ...)
{
    va_list ap;
    va_start(ap, fmt);
    vsnprintf(lastError, sizeof(lastError), fmt, ap);
    va_end(ap);
    say(2, 1, "%s", lastError);
    return code;
}

/* Output blocks: a handle is the newest block's data; each block remembers the one before. */
static void *hold(void **h, const void *src, long n)
{
    void **b = calloc(1, sizeof(void *) + n + 1);
    b[0] = *h;
    *h = b + 1;
    if (src) memcpy(b + 1, src, n);
    return b + 1;
}

int EPassFree(void *p)
{
    while (p) {
        void **b = (void **)p - 1;
        p = b[0];
        free(b);
    }
    return OK;
}

/* ---------- readers and the document ---------- */
static const char *READER[3] = {"PENTA_SCANNER_RFID_READER", "ICON_SCANNER_RFID_READER", "CALREFEN GmbH SmartCard Reader 0"};
static const char *DEVICE[3] = {"pagescan", "icon", "scr"};

static int reader_index(const char *name)
{
    for (int i = 0; i < 3; i++)
        if (name && strcmp(name, READER[i]) == 0 && stub_plugged(DEVICE[i]))
            return i;
    return -1;
}

static unsigned char *doc_file(const char *name, long *n)
{
    char path[1024];
    if (!getenv("STUB_PASSPORT_DIR"))
        return NULL;
    snprintf(path, sizeof(path), "%s/%s", getenv("STUB_PASSPORT_DIR"), name);
    return stub_read_file(path, n);
}

static int doc_has(const char *name)
{
    long n;
    unsigned char *f = doc_file(name, &n);
    free(f);
    return f != NULL;
}

/* the reader the document lies on, or NULL */
static const char *doc_reader(void)
{
    if (!doc_has("DG1"))
        return NULL;
    for (int i = 0; i < 2; i++)
        if (stub_plugged(DEVICE[i]))
            return READER[i];
    return NULL;
}

/* readers of a kind: "Any", "AnyCL" (RFID), "AnyCT" (contact) */
static int list_readers(const char *filter, const char **out)
{
    int n = 0;
    for (int i = 0; i < 3; i++)
        if (stub_plugged(DEVICE[i]) && (!filter || !strcmp(filter, "Any") || (!strcmp(filter, "AnyCL") && i < 2) || (!strcmp(filter, "AnyCT") && i == 2)))
            out[n++] = READER[i];
    return n;
}

/* The reader checks the APDU's length: a header of four bytes, then nothing, Le, or Lc with as many
   bytes of data (and Le), short or extended. It keeps each APDU it accepts in its device's state. */
static int send_apdu(const char *reader, const unsigned char *apdu, int size, const char **answer)
{
    FILE *f;
    int i = reader_index(reader), ext = size > 6 && apdu[4] == 0, lc = size < 6 ? 0 : ext ? apdu[5] << 8 | apdu[6] : apdu[4];
    int ok = size == 4 || size == 5 || (ext && size == 7) || (lc && (size == 5 + 2 * ext + lc || size == 6 + 3 * ext + lc));
    char *hex, key[32], count[16] = "0";
    if (i < 0)
        return fail(NODEV, "reader %s not present", reader ? reader : "(null)");
    hex = calloc(1, 2 * (size_t)size + 1);
    for (int k = 0; k < size; k++)
        sprintf(hex + 2 * k, "%02X", apdu[k]);
    if (getenv("STUB_RFID_LOG") && (f = fopen(getenv("STUB_RFID_LOG"), "a"))) {
        fprintf(f, "%s\n", hex);
        fclose(f);
    }
    if (ok) {
        stub_state_get(DEVICE[i], "RfidApdus", count, sizeof(count));
        snprintf(key, sizeof(key), "RfidApdu%d", atoi(count) + 1);
        stub_state_set(DEVICE[i], key, hex);
        snprintf(count, sizeof(count), "%d", atoi(count) + 1);
        stub_state_set(DEVICE[i], "RfidApdus", count);
    }
    *answer = ok ? "9000" : "6700";
    say(0x20000, 5, "APDU to %s: %d bytes, answer %s", reader, size, *answer);
    free(hex);
    return OK;
}

/* ---------- data formats ---------- */
static int tlv_head(const unsigned char *p, long n, unsigned *tag, long *len)
{
    long i = 1, l;
    unsigned t = p[0];
    if (n < 2) return 0;
    if ((t & 0x1F) == 0x1F)
        do { if (i >= n) return 0; t = t << 8 | p[i]; } while (p[i++] & 0x80);
    if (i >= n) return 0;
    l = p[i++];
    if (l & 0x80)
        for (int k = l & 0x7F, j = (l = 0, 0); j < k; j++) { if (i >= n) return 0; l = l << 8 | p[i++]; }
    if (i + l > n) return 0;
    *tag = t; *len = l;
    return (int)i;
}

/* the (*nth)th value with the tag, looking into constructed values */
static const unsigned char *tlv(const unsigned char *p, long n, unsigned tag, long *len, int *nth)
{
    while (n > 0) {
        unsigned t; long l; const unsigned char *r;
        int h = tlv_head(p, n, &t, &l);
        if (!h) return NULL;
        if (t == tag && (*nth)-- == 0) { *len = l; return p + h; }
        if ((p[0] & 0x20) && (r = tlv(p + h, l, tag, len, nth))) return r;
        p += h + l; n -= h + l;
    }
    return NULL;
}

static const unsigned char *tlv1(const unsigned char *p, long n, unsigned tag, long *len)
{
    int nth = 0;
    return p ? tlv(p, n, tag, len, &nth) : NULL;
}

/* "Key=value" line of a text; copies the value (to the line's end) */
static int kv(const char *text, const char *key, char *out, size_t size)
{
    size_t n = strlen(key);
    for (const char *p = text; p && *p; p = strchr(p, '\n') ? strchr(p, '\n') + 1 : NULL)
        if (strncmp(p, key, n) == 0 && p[n] == '=') {
            size_t k = strcspn(p + n + 1, "\r\n");
            snprintf(out, size, "%.*s", (int)(k < size ? k : size - 1), p + n + 1);
            return 1;
        }
    *out = 0;
    return 0;
}

/* whether a text's Signature= line is SHA-256(signer + text before it) */
static int signed_by(const unsigned char *text, long n, const unsigned char *signer, long sn)
{
    char want[65], hex[65];
    const char *s = strstr((const char *)text, "Signature=");
    if (!s || !signer || (s != (const char *)text && s[-1] != '\n'))
        return 0;
    kv(s, "Signature", want, sizeof(want));
    sha_hex(signer, sn, text, s - (const char *)text, hex);
    return strcmp(hex, want) == 0;
}

/* the access key: document number, date of birth, date of expiry with check digits (TD3, TD1),
   or the whole one-line MRZ of a licence */
static void mrz_key(const char *mrz, char *key)
{
    char s[160];
    int n = 0;
    for (; *mrz && n < 150; mrz++)
        if (*mrz > ' ') s[n++] = *mrz;
    s[n] = 0;
    if (n == 88) sprintf(key, "%.10s%.7s%.7s", s + 44, s + 57, s + 65);
    else if (n == 90) sprintf(key, "%.10s%.7s%.7s", s + 5, s + 30, s + 38);
    else strcpy(key, s);
}

/* the MRZ of the document: the printed one (licence) or DG1's */
static int doc_mrz(char *out, size_t size, int printed)
{
    long n, l;
    unsigned char *f = printed ? doc_file("MRZ", &n) : NULL;
    const unsigned char *v;
    if (f) { snprintf(out, size, "%s", f); free(f); return 1; }
    f = doc_file("DG1", &n);
    v = tlv1(f, n, 0x5F1F, &l);
    if (v) snprintf(out, size, "%.*s", (int)l, v);
    free(f);
    return v != NULL;
}

static int file_hash(int dg, char *hex)
{
    char name[8];
    long n;
    unsigned char *f;
    snprintf(name, sizeof(name), "DG%d", dg);
    if (!(f = doc_file(name, &n))) return 0;
    sha_hex(f, n, "", 0, hex);
    free(f);
    return 1;
}

/* DG hash against the SOD: V_VALID, V_INVALID, or V_NOTCHECKED when the SOD doesn't list it */
static int dg_check(int dg, char *stored, char *computed)
{
    long n;
    char key[8];
    unsigned char *sod = doc_file("SOD", &n);
    snprintf(key, sizeof(key), "DG%d", dg);
    *stored = *computed = 0;
    int listed = sod && kv((char *)sod, key, stored, 65);
    free(sod);
    if (!file_hash(dg, computed) || !listed)
        return V_NOTCHECKED;
    return strcmp(stored, computed) ? V_INVALID : V_VALID;
}

static int dg_mask_sod(void)
{
    long n;
    char v[80], key[8];
    int mask = 0;
    unsigned char *sod = doc_file("SOD", &n);
    for (int dg = 1; sod && dg <= 16; dg++) {
        snprintf(key, sizeof(key), "DG%d", dg);
        if (kv((char *)sod, key, v, sizeof(v))) mask |= 1 << dg;
    }
    free(sod);
    return mask;
}

static int dg_mask_com(void)
{
    static const unsigned char TAGS[16] = {0x61,0x75,0x63,0x76,0x65,0x66,0x67,0x68,0x69,0x6A,0x6B,0x6C,0x6D,0x6E,0x6F,0x70};
    long n, l;
    int mask = 0;
    unsigned char *com = doc_file("COM", &n);
    const unsigned char *v = tlv1(com, n, 0x5C, &l);
    for (long i = 0; v && i < l; i++)
        for (int d = 0; d < 16; d++)
            if (v[i] == TAGS[d]) mask |= 1 << (d + 1);
    free(com);
    return mask;
}

static int validity(const char *text)
{
    char from[16], until[16], now[16];
    time_t t = time(NULL);
    if (!text || !kv(text, "ValidFrom", from, sizeof(from)) || !kv(text, "ValidUntil", until, sizeof(until)))
        return V_UNKNOWN;
    strftime(now, sizeof(now), "%Y%m%d", gmtime(&t));
    return strcmp(now, from) < 0 ? 2 : strcmp(now, until) > 0 ? V_INVALID : V_VALID;
}

/* ---------- property tree (maps, lists, values; certificate store items are maps too) ---------- */
enum { T_INT = 1, T_DBL = 2, T_STR = 3, T_BLOB = 4, T_MAP = 0x10, T_LIST = 0x11, T_X509 = 0x10001, T_CV = 0x10002, T_ML = 0x10100, T_RL = 0x10200 };
typedef struct chip { const char *reader; int access, ca, aa, ta, maxApdu, connected; uint64_t apps, ok, failed; char ident[64]; unsigned char *ds, *atr; } chip;
struct node {
    uint64_t type;
    int refs, n, len, nsub, keylen;
    int64_t i;
    double d;
    unsigned char *v, *key;
    char **keys;
    node **kids, **sub;
    chip *proc;
};

static node *nnew(uint64_t type)
{
    node *x = calloc(1, sizeof(node));
    x->type = type;
    x->refs = 1;
    return x;
}

static void nfree(node *x)
{
    if (!x || --x->refs > 0) return;
    for (int i = 0; i < x->n; i++) { free(x->keys[i]); nfree(x->kids[i]); }
    for (int i = 0; i < x->nsub; i++) nfree(x->sub[i]);
    if (x->proc) { free(x->proc->ds); free(x->proc->atr); }
    free(x->keys); free(x->kids); free(x->sub); free(x->v); free(x->key); free(x->proc); free(x);
}

static node *nfind(node *m, const char *k, int *at)
{
    for (int i = 0; m && i < m->n; i++)
        if (m->keys[i] && strcmp(m->keys[i], k) == 0) { if (at) *at = i; return m->kids[i]; }
    return NULL;
}

/* map: sets key k (replacing); list (k NULL): appends */
static node *nput(node *m, const char *k, node *c)
{
    int at;
    if (k && nfind(m, k, &at)) { nfree(m->kids[at]); return m->kids[at] = c; }
    m->keys = realloc(m->keys, (m->n + 1) * sizeof(char *));
    m->kids = realloc(m->kids, (m->n + 1) * sizeof(node *));
    m->keys[m->n] = k ? strdup(k) : NULL;
    return m->kids[m->n++] = c;
}

static node *val(uint64_t type, const void *data, long len, int64_t i)
{
    node *x = nnew(type);
    x->i = i; x->len = (int)len;
    if (data) { x->v = malloc(len + 1); memcpy(x->v, data, len); x->v[len] = 0; }
    return x;
}

static void pstr(node *m, const char *k, const char *s) { nput(m, k, val(T_STR, s, strlen(s), 0)); }
static void pint(node *m, const char *k, int64_t i) { nput(m, k, val(T_INT, NULL, 0, i)); }
static void pblob(node *m, const char *k, const void *p, long n) { nput(m, k, val(T_BLOB, p, n, 0)); }
static node *pmap(node *m, const char *k, uint64_t type) { return nput(m, k, nnew(type)); }
static int64_t geti(node *m, const char *k) { node *x = nfind(m, k, NULL); return x && x->type == T_INT ? x->i : 0; }
static const char *gets_(node *m, const char *k) { node *x = nfind(m, k, NULL); return x && x->type == T_STR ? (char *)x->v : ""; }

static node *ncopy(node *x)
{
    node *c = val(x->type, x->v, x->len, x->i);
    c->d = x->d;
    for (int i = 0; i < x->n; i++) nput(c, x->keys[i], ncopy(x->kids[i]));
    return c;
}

static node *root(void)
{
    static node *settings;
    if (!settings) {
        settings = nnew(T_MAP);
        pint(settings, "MaxAPDUSize", 256);
        pint(settings, "TargetImageFormat", 0);
        pint(settings, "LogLevel", 0);
    }
    return settings;
}

static void log3(int level, const char *msg)
{
    static int busy;
    if (custom[0] && !busy && level <= geti(root(), "LogLevel")) {
        busy = 1;
        node *m = nnew(T_MAP);
        pint(m, "LogLevel", level);
        pstr(m, "Message", msg);
        custom[0](customCtx[0], m);
        nfree(m);
        busy = 0;
    }
}

/* ---------- certificate store ---------- */
static node *store[512];
static int nstore;

static node *cert_new(uint64_t type, const unsigned char *data, long n)
{
    node *c = val(type, data, n, 0);
    char line[512];
    for (const char *p = (char *)c->v; p && *p; p = strchr(p, '\n') ? strchr(p, '\n') + 1 : NULL) {
        size_t k = strcspn(p, "\r\n");
        snprintf(line, sizeof(line), "%.*s", (int)(k < sizeof(line) ? k : sizeof(line) - 1), p);
        if (type == T_ML && strcmp(line, "-----") == 0) {
            const char *start = p + k + (p[k] == '\r') + (p[k] != 0), *end = strstr(start, "\n-----");
            long len = end ? end + 1 - start : (long)strlen(start);
            c->sub = realloc(c->sub, (c->nsub + 1) * sizeof(node *));
            c->sub[c->nsub++] = cert_new(T_X509, (const unsigned char *)start, len);
            p = start + len - 1;
            continue;
        }
        char *eq = strchr(line, '=');
        if (eq && strncmp(line, "Signature", 9)) { *eq = 0; pstr(c, line, eq + 1); }
    }
    char info[300];
    if (type == T_ML || type == T_RL) {
        int count = c->nsub;
        for (const char *p = strstr((char *)c->v, "Revoked="); p; p = strstr(p + 1, "Revoked=")) count++;
        snprintf(info, sizeof(info), "%s: %d %s", gets_(c, "Issuer"), count, type == T_ML ? "certificates" : "revoked");
        pstr(c, "Info", info);
    }
    return c;
}

static int cert_add(uint64_t type, const unsigned char *data, long n, node **out)
{
    if (!data || n <= 0) return fail(INVPARAM, "no certificate data");
    for (int i = 0; i < nstore; i++)
        if (store[i]->type == type && store[i]->len == n && memcmp(store[i]->v, data, n) == 0)
            return fail(ITEMEXISTS, "item already in the store");
    if (nstore == 512) return fail(FAILED, "store full");
    *out = store[nstore++] = cert_new(type, data, n);
    say(2, 3, "certificate store: item of type 0x%x added", (unsigned)type);
    return OK;
}

static int cert_remove(node *c)
{
    for (int i = 0; i < nstore; i++)
        if (store[i] == c) {
            memmove(store + i, store + i + 1, (--nstore - i) * sizeof(node *));
            nfree(c);
            return OK;
        }
    return fail(INVREF, "item not in the store");
}

static node *store_item(uint64_t type, int index)
{
    for (int i = 0; i < nstore; i++)
        if ((type == 0x1FFFF || store[i]->type == type) && index-- == 0) return store[i];
    return NULL;
}

static int store_count(uint64_t type)
{
    int n = 0;
    while (store_item(type, n)) n++;
    return n;
}

/* children: a master list's certificates; certificates the item issued */
static node *child(node *p, int index, int *count)
{
    node *r = NULL;
    int k = 0, cv = p->type == T_CV;
    if (p->type == T_ML) { *count = p->nsub; return index >= 0 && index < p->nsub ? p->sub[index] : NULL; }
    for (int i = 0; i < nstore; i++) {
        node *s = store[i];
        if (s != p && s->type == p->type && *gets_(p, cv ? "HolderReference" : "SubjectCommon") &&
            strcmp(gets_(s, cv ? "AuthorityReference" : "IssuerCommon"), gets_(p, cv ? "HolderReference" : "SubjectCommon")) == 0) {
            if (k == index) r = s;
            k++;
        }
    }
    *count = k;
    return r;
}

/* the country signer certificate (store, master lists, given ones) that issued the DS */
static node *find_csca(const char *ds, node **given, int ngiven, int useStore)
{
    char issuer[256];
    kv(ds, "IssuerCommon", issuer, sizeof(issuer));
    for (int i = 0; i < ngiven; i++)
        if (!strcmp(gets_(given[i], "SubjectCommon"), issuer)) return given[i];
    for (int i = 0; useStore && i < nstore; i++) {
        if (store[i]->type == T_X509 && !strcmp(gets_(store[i], "SubjectCommon"), issuer)) return store[i];
        for (int j = 0; store[i]->type == T_ML && j < store[i]->nsub; j++)
            if (!strcmp(gets_(store[i]->sub[j], "SubjectCommon"), issuer)) return store[i]->sub[j];
    }
    return NULL;
}

static int revoked(const char *ds)
{
    char serial[128], needle[160];
    if (!kv(ds, "SerialNumber", serial, sizeof(serial))) return 0;
    snprintf(needle, sizeof(needle), "Revoked=%s", serial);
    for (int i = 0; i < nstore; i++)
        for (const char *p = store[i]->type == T_RL ? strstr((char *)store[i]->v, needle) : NULL; p; p = strstr(p + 1, needle))
            if (p[strlen(needle)] == '\n' || p[strlen(needle)] == '\r' || !p[strlen(needle)]) return 1;
    return 0;
}

/* Passive authentication of the SOD: trust, DS certificate signature, file signature, digests,
   DS validity, CS validity (EPass numbering). Returns the CSCA found. */
static node *passive(node **given, int ngiven, int useStore, int r[6])
{
    long sn = 0, dn = 0;
    unsigned char *sod = doc_file("SOD", &sn), *ds = doc_file("DS", &dn);
    char stored[80], computed[80];
    node *csca = ds ? find_csca((char *)ds, given, ngiven, useStore) : NULL;
    r[3] = V_VALID;
    for (int dg = 1; dg <= 16; dg++)
        if (dg_check(dg, stored, computed) == V_INVALID || (*stored && !*computed)) r[3] = V_INVALID;
    r[2] = sod && signed_by(sod, sn, ds, dn) ? V_VALID : V_INVALID;
    r[0] = !useStore && !ngiven ? V_NOTCHECKED : csca && !revoked((char *)ds) ? V_VALID : V_INVALID;
    r[1] = !csca ? V_NOTCHECKED : signed_by(ds, dn, csca->v, csca->len) ? V_VALID : V_INVALID;
    r[4] = validity((char *)ds);
    r[5] = csca ? validity((char *)csca->v) : V_UNKNOWN;
    free(sod); free(ds);
    return csca;
}

/* the CVCA reference of the document */
static int doc_cvca(char *car, size_t size)
{
    long n, l;
    unsigned char *f = doc_file("CVCA", &n);
    const unsigned char *v = tlv1(f, n, 0x42, &l);
    if (v) snprintf(car, size, "%.*s", (int)l, v);
    free(f);
    return v != NULL;
}

/* a terminal certificate (with its key, unless the application signs) chained up to the CVCA */
static node *terminal_cert(const char *car, int needKey)
{
    for (int i = 0; i < nstore; i++) {
        node *c = store[i];
        int issued;
        child(c, -1, &issued);
        if (c->type != T_CV || (needKey ? !c->key : issued > 0)) continue; /* the terminal's own certificate */
        for (int depth = 0; c && depth < 4; depth++) {
            const char *auth = gets_(c, "AuthorityReference");
            if (!strcmp(auth, car)) return store[i];
            node *up = NULL;
            for (int j = 0; j < nstore; j++)
                if (store[j]->type == T_CV && store[j] != c && !strcmp(gets_(store[j], "HolderReference"), auth)) up = store[j];
            c = up;
        }
    }
    return NULL;
}

/* ---------- chip protocols (shared by both APIs); return V_VALID etc. or a negative error ---------- */
static int access_with(chip *c, int protocol, const char *secret, int can)
{
    char want[160], key[160], mrz[160];
    if (protocol == 2 && !doc_has("CardAccess")) return -NOTSUP;
    if (can) {
        long n; unsigned char *f = doc_file("CAN", &n);
        snprintf(want, sizeof(want), "%s", f ? (char *)f : "");
        free(f);
        mrz_key(want, want);
    } else if (!doc_mrz(mrz, sizeof(mrz), protocol == 3)) return -DECODING;
    else mrz_key(mrz, want);
    mrz_key(secret ? secret : "", key);
    c->access = *want && strcmp(key, want) == 0 ? protocol : 0;
    c->ca = c->aa = c->ta = 0;
    say(4, 3, "%s with %s: %s", protocol == 1 ? "BAC" : protocol == 2 ? "PACE" : "BAP", can ? "CAN" : "MRZ", c->access ? "succeeded" : "failed");
    return c->access ? V_VALID : V_INVALID;
}

/* CA_Select chooses the key slot (a line of DG14, KeySlot from 0) for chip authentication */
static int ca_slot_ok(void)
{
    long n = 0;
    int keys = 0, ok;
    unsigned char *f = doc_file("DG14", &n);
    node *m = nnew(T_MAP);
    for (long i = 0; i < n; i++) keys += f[i] != '\n' && (i == 0 || f[i - 1] == '\n');
    pint(m, "Keys", keys);
    pint(m, "KeySlot", 0);
    ok = custom[2](customCtx[2], m) == OK && geti(m, "KeySlot") >= 0 && geti(m, "KeySlot") < keys;
    nfree(m);
    free(f);
    return ok;
}

/* chip (DG14) and active (DG15) authentication: the key's data group must be authentic */
static int key_dg_auth(chip *c, int dg, int *flag)
{
    char stored[80], computed[80];
    if (!c->access) return -E_DENIED;
    int r = dg_check(dg, stored, computed);
    if (!*computed) return -NOTSUP;
    *flag = r != V_INVALID && (dg != 14 || !custom[2] || ca_slot_ok());
    say(4, 3, "%s: %s", dg == 14 ? "chip authentication" : "active authentication", *flag ? "succeeded" : "failed");
    return *flag ? V_VALID : V_INVALID;
}

/* TA_GetCertChain answers the terminal's chain ("CertChain": CV certificates from the one the CVCA
   issued to the terminal's); returns the terminal's certificate (the caller frees it) or NULL */
static node *given_chain(const char *car)
{
    node *m = nnew(T_MAP), *list, *t = NULL;
    char want[128];
    snprintf(want, sizeof(want), "%s", car);
    pstr(m, "CVCA", car);
    if (custom[3](customCtx[3], m) == OK && (list = nfind(m, "CertChain", NULL)) && list->type == T_LIST)
        for (int i = 0; i < list->n; i++) {
            nfree(t);
            t = cert_new(T_CV, list->kids[i]->v, list->kids[i]->len);
            if (strcmp(gets_(t, "AuthorityReference"), want)) { nfree(t); t = NULL; break; }
            snprintf(want, sizeof(want), "%s", gets_(t, "HolderReference"));
        }
    nfree(m);
    return t;
}

static int terminal_auth(chip *c)
{
    char car[128], hex[65] = "", want[65];
    unsigned char challenge[8];
    node *t, *given = NULL;
    if (!c->ca) return -FAILED;
    if (!doc_cvca(car, sizeof(car))) return -NOTSUP;
    if (!(t = custom[3] ? (given = given_chain(car)) : terminal_cert(car, custom[4] == NULL))) { c->ta = 0; say(4, 3, "terminal authentication: no certificate chain to %s", car); return V_INVALID; }
    for (int i = 0; i < 8; i++) challenge[i] = (unsigned char)rand();
    if (custom[4]) {
        node *m = nnew(T_MAP), *s;
        pblob(m, "Challenge", challenge, 8);
        pstr(m, "HolderReference", gets_(t, "HolderReference"));
        int r = custom[4](customCtx[4], m);
        s = nfind(m, "Signature", NULL);
        snprintf(hex, sizeof(hex), "%.*s", r == OK && s ? (s->len < 64 ? s->len : 64) : 0, s && s->v ? (char *)s->v : "");
        nfree(m);
    } else if (t->key)
        sha_hex(t->key, t->keylen, challenge, 8, hex);
    const char *pub = gets_(t, "Key");
    sha_hex(pub, strlen(pub), challenge, 8, want);
    c->ta = strcmp(hex, want) == 0;
    nfree(given);
    say(4, 3, "terminal authentication: %s", c->ta ? "succeeded" : "failed");
    return c->ta ? V_VALID : V_INVALID;
}

/* reads a file of the chip as the access rights allow; returns 0 or an error (EPass numbering) */
static int chip_read(chip *c, const char *name, unsigned char **data, long *n)
{
    if (strcmp(name, "CardAccess") && strcmp(name, "ATR") && !c->access) return E_DENIED;
    if ((!strcmp(name, "DG3") || !strcmp(name, "DG4")) && !c->ta && !doc_has("MRZ")) return E_DENIED; /* a passport's EAC files */
    return (*data = doc_file(name, n)) ? OK : E_NOFILE;
}

/* ---------- EPass API (handle based) ---------- */
int EPassFrameworkInit(void (*logging)(const char *), int loggingOptions, int settings)
{
    fwLog = logging;
    fwOpts = loggingOptions;
    fwInit = 1;
    say(2, 3, "framework initialized (logging 0x%x)", loggingOptions);
    return OK;
}

int EPassFrameworkDestroy(void)
{
    if (!fwInit) return fail(NOTINIT, "framework not initialized");
    say(2, 3, "framework destroyed");
    fwInit = 0;
    fwLog = NULL;
    return OK;
}

void EPassGetErrorString(int code, const char **text)
{
    static char buf[64];
    snprintf(buf, sizeof(buf), "ePass error %d", code);
    *text = buf;
}

void EPassGetLastErrorDescription(const char **text) { *text = lastError; }

static int names_out(const char **names, int n, int *count, char ***list, void **h)
{
    *h = NULL;
    *count = n;
    *list = hold(h, NULL, (n + 1) * sizeof(char *));
    for (int i = 0; i < n; i++) (*list)[i] = strcpy(hold(h, NULL, strlen(names[i])), names[i]);
    return OK;
}

int EPassGetPassportReaders(int *count, char ***readers, void **h)
{
    const char *names[3];
    if (!fwInit) return fail(NOTINIT, "framework not initialized");
    return names_out(names, list_readers(NULL, names), count, readers, h);
}

int EPassGetPassports(const char *reader, int shareMode, int shortIds, int *count, char ***ids, void **h)
{
    const char *doc = doc_reader();
    if (!fwInit) return fail(NOTINIT, "framework not initialized");
    if (reader_index(reader) < 0) return fail(NODEV, "reader %s not present", reader ? reader : "(null)");
    return names_out(&doc, doc && !strcmp(doc, reader), count, ids, h);
}

int EPassInitPassport(const char *id, int shareMode, int shortIds, chip **passport)
{
    const char *doc = doc_reader();
    if (!doc || !id || strcmp(id, doc)) return fail(CARDERR, "no document %s", id ? id : "(null)");
    *passport = calloc(1, sizeof(chip));
    (*passport)->reader = doc;
    (*passport)->maxApdu = (int)geti(root(), "MaxAPDUSize");
    say(2, 3, "document on %s connected", doc);
    return OK;
}

int EPassFreePassport(chip *p, int disconnectMode)
{
    if (!p) return fail(INVREF, "no passport");
    free(p->ds);
    free(p->atr);
    free(p);
    return OK;
}

int EPassInitSAMCard(const char *reader, void **sam)
{
    if (reader_index(reader) != 2) return fail(NODEV, "no SAM card reader %s", reader ? reader : "(null)");
    *sam = strdup(reader);
    return OK;
}

int EPassFreeSAMCard(void *sam) { free(sam); return OK; }
int EPassActivateAntenna(const char *reader) { if (reader_index(reader) < 0) return fail(NODEV, "reader not present"); say(2, 3, "antenna of %s on", reader); return OK; }
int EPassDeactivateAntenna(const char *reader) { if (reader_index(reader) < 0) return fail(NODEV, "reader not present"); say(2, 3, "antenna of %s off", reader); return OK; }

int EPassSendAPDU(const char *reader, const unsigned char *apdu, int size, char **answer)
{
    void *h = NULL;
    const char *sw = NULL;
    int r = send_apdu(reader, apdu, size, &sw);
    *answer = r ? NULL : strcpy(hold(&h, NULL, 4), sw);
    return r;
}

static int epass_result(int r)
{
    return r >= 0 ? (r == V_VALID ? OK : fail(FAILED, "authentication failed")) : fail(-r, "authentication not possible (%d)", -r);
}

int EPassPerformBac(chip *p, const char *mrz) { return p ? (access_with(p, 1, mrz, 0) == V_VALID ? OK : fail(E_DENIED, "BAC failed")) : INVREF; }
int EPassPerformBap(chip *p, const char *mrz, int euIdl) { return p ? (access_with(p, 3, mrz, 0) == V_VALID ? OK : fail(E_DENIED, "BAP failed")) : INVREF; }

int EPassPerformPace(chip *p, const char *secret, int secretType)
{
    int r = p ? access_with(p, 2, secret, secretType == 1) : -INVREF;
    return r == V_INVALID ? fail(E_DENIED, "PACE failed") : epass_result(r);
}

int EPassPerformEIDSAM(void *sam, chip *p)
{
    if (!sam || !p) return fail(INVREF, "no SAM card or passport");
    if (reader_index(sam) != 2) return fail(NODEV, "SAM card reader gone");
    p->access = 4;
    say(4, 3, "EIDSAM authentication succeeded");
    return OK;
}

int EPassGetPassportInfo(chip *p, int *flags, int *eacVersion, int *accessProtocol, void **h)
{
    *h = NULL;
    *flags = doc_has("DG15") | doc_has("DG14") << 1;
    *eacVersion = doc_has("CVCA");
    *accessProtocol = p->access == 4 ? 0 : p->access;
    hold(h, p->reader, strlen(p->reader));
    return OK;
}

int EPassGetATR(chip *p, char **atr)
{
    long n;
    unsigned char *f;
    int r = chip_read(p, "ATR", &f, &n);
    if (r) return fail(r, "no ATR");
    free(p->atr);
    p->atr = f;
    *atr = (char *)f;
    return OK;
}

int EPassSetMaxAPDUSize(chip *p, int size) { if (size < 16 || size > 65536) return fail(INVPARAM, "APDU size %d", size); p->maxApdu = size; return OK; }
int EPassGetMaxAPDUSize(chip *p, int *size) { *size = p->maxApdu; return OK; }
int EPassPerformActiveAuthentication(chip *p) { return epass_result(key_dg_auth(p, 15, &p->aa)); }
int EPassPerformChipAuthentication(chip *p) { return epass_result(key_dg_auth(p, 14, &p->ca)); }
int EPassInitPassiveAuthenticationLocalStorage(void) { paStore = 1; return OK; }
int EPassClearPassiveAuthenticationInterface(void) { paStore = 0; return OK; }
int EPassInitTerminalAuthenticationLocalStorage(void) { taStore = 1; return OK; }
int EPassClearTerminalAuthenticationInterface(void) { taStore = 0; return OK; }

int EPassPerformTerminalAuthentication(chip *p)
{
    if (!taStore) return fail(NOTINIT, "terminal authentication disabled");
    return epass_result(terminal_auth(p));
}

int EPassGetDatagroups(chip *p, int source, int *mask)
{
    if (!p->access) return fail(E_DENIED, "access denied");
    if (source != 1 && source != 2 && source != 7 && source != 8) return fail(NOTSUP, "file type %d lists no data groups", source);
    *mask = source == 1 || source == 8 ? dg_mask_sod() : dg_mask_com();
    return OK;
}

int EPassCompareEFIndex(chip *p) { return p->access && dg_mask_com() == dg_mask_sod(); }

int EPassCompareMRZ(chip *p, const char *mrz)
{
    char chipMrz[160], a[160], b[160];
    if (!p->access || !mrz || !doc_mrz(chipMrz, sizeof(chipMrz), 0)) return 0;
    int n = 0, m = 0;
    for (const char *s = chipMrz; *s; s++) if (*s > ' ') a[n++] = *s;
    for (const char *s = mrz; *s && m < 150; s++) if (*s > ' ') b[m++] = *s;
    a[n] = b[m] = 0;
    return strcmp(a, b) == 0;
}

static const char *file_name(int type)
{
    static const char *NAMES[9] = {NULL, "SOD", "COM", "CVCA", "CardSecurity", "CardAccess", "ChipSecurity", "COM", "SOD"};
    return type > 0 && type < 9 ? NAMES[type] : NULL;
}

static int data_out(chip *p, const char *name, int *size, void **data, void **h)
{
    unsigned char *f;
    long n;
    int r;
    *h = NULL;
    if (!p || !name) return fail(INVPARAM, "unknown file");
    if ((r = chip_read(p, name, &f, &n))) return fail(r, "%s: %s", name, r == E_DENIED ? "access denied" : "not found");
    *data = hold(h, f, n);
    *size = (int)n;
    free(f);
    say(2, 4, "%s read (%ld bytes)", name, n);
    return OK;
}

int EPassGetFile(chip *p, int type, int *size, void **data, void **h) { return data_out(p, file_name(type), size, data, h); }

int EPassGetDatagroup(chip *p, int dg, int *size, void **data, void **h)
{
    char name[8];
    snprintf(name, sizeof(name), "DG%d", dg);
    return data_out(p, dg >= 1 && dg <= 16 ? name : NULL, size, data, h);
}

int EPassGetMRZ(int size, const unsigned char *dg1, char **mrz, void **h)
{
    long l;
    const unsigned char *v = tlv1(dg1, size, 0x5F1F, &l);
    *h = NULL;
    if (!v) return fail(DECODING, "DG1 holds no MRZ");
    *mrz = hold(h, v, l);
    return OK;
}

/* images: the 5F2E blocks of a data group; the handle is the table of all of them */
typedef struct { unsigned char *data; int size, format; } image;
static int images(int size, const unsigned char *raw, int *count, unsigned char **data, int *dataSize, int *format, int *subtype, char **timestamp, void **h)
{
    image t[16];
    int k = 0;
    long l;
    const unsigned char *b;
    *h = NULL;
    for (int nth = 0; k < 16; nth++) {
        int c = nth;
        if (!(b = tlv(raw, size, 0x5F2E, &l, &c))) break;
        long off = 0;
        int fmt = 0;
        for (; off + 6 <= l && !fmt; off++)
            fmt = b[off] == 0xFF && b[off + 1] == 0xD8 && b[off + 2] == 0xFF ? 3 : !memcmp(b + off, "\x89PNG", 4) ? 2 :
                  !memcmp(b + off, "BM", 2) ? 1 : !memcmp(b + off, "\0\0\0\x0cjP", 6) ? 4 : 0;
        off = fmt ? off - 1 : 0;
        t[k].data = hold(h, b + off, l - off);
        t[k].size = (int)(l - off);
        t[k++].format = fmt;
    }
    *timestamp = hold(h, "", 0);
    memcpy(hold(h, NULL, sizeof(image) * 16), t, sizeof(t));
    *count = k;
    *data = k ? t[0].data : NULL;
    *dataSize = k ? t[0].size : 0;
    *format = k ? t[0].format : 0;
    *subtype = 0;
    return k || size <= 0 ? OK : fail(DECODING, "no image in the data group");
}

static int image_at(image *t, int i, unsigned char **data, int *size, int *format, int *subtype, char **timestamp)
{
    if (!t || i < 0 || i >= 16 || !t[i].data) return fail(INVREF, "no image %d", i);
    *data = t[i].data; *size = t[i].size; *format = t[i].format; *subtype = 0; *timestamp = "";
    return OK;
}

int EPassGetImage(int n, const unsigned char *raw, int *count, unsigned char **data, int *size, int *format, int *subtype, char **ts, void **h) { return images(n, raw, count, data, size, format, subtype, ts, h); }
int EPassGetIDLImages(int n, const unsigned char *raw, int *count, unsigned char **data, int *size, int *format, int *subtype, char **ts, void **h) { return images(n, raw, count, data, size, format, subtype, ts, h); }
int EPassGetAdditionalImage(image *t, int i, unsigned char **data, int *size, int *format, int *subtype, char **ts) { return image_at(t, i, data, size, format, subtype, ts); }
int EPassGetAdditionalIDLImage(image *t, int i, unsigned char **data, int *size, int *format, int *subtype, char **ts) { return image_at(t, i, data, size, format, subtype, ts); }

/* Text data groups ("Key=value" lines). spec names the fields in the order of the out
   parameters: s (size, text), l (count, texts split at ';', max size), i (number). */
static int text_fields(int size, const unsigned char *raw, const char *spec, va_list ap)
{
    char *text = calloc(1, size + 1), key[64], value[4096];
    void *h = NULL;
    memcpy(text, raw, size);
    for (const char *p = spec; *p; p += strcspn(p, " "), p += *p == ' ') {
        char kind = *p;
        snprintf(key, sizeof(key), "%.*s", (int)strcspn(p + 2, " "), p + 2);
        int found = kv(text, key, value, sizeof(value));
        if (kind == 'i') { *va_arg(ap, int *) = atoi(value); continue; }
        int *n = va_arg(ap, int *);
        if (kind == 's') {
            char **out = va_arg(ap, char **);
            *n = (int)strlen(value);
            *out = found ? hold(&h, value, *n) : NULL;
        } else {
            char ***out = va_arg(ap, char ***), *part[64];
            int k = 0, max = 0;
            for (char *s = found && *value ? strtok(value, ";") : NULL; s && k < 64; s = strtok(NULL, ";")) part[k++] = s;
            *out = hold(&h, NULL, (k + 1) * sizeof(char *));
            for (int j = 0; j < k; j++) {
                (*out)[j] = hold(&h, part[j], strlen(part[j]));
                if ((int)strlen(part[j]) + 1 > max) max = (int)strlen(part[j]) + 1;
            }
            *n = k;
            *va_arg(ap, int *) = max;
        }
    }
    *va_arg(ap, void **) = h;
    free(text);
    return OK;
}

/* the out parameters of these parsers are all pointers: taken as variable arguments */
#define TEXT_PARSER(name, spec) \
    int name(int size, const unsigned char *raw, ...) { va_list ap; va_start(ap, raw); int r = text_fields(size, raw, spec, ap); va_end(ap); return r; }
TEXT_PARSER(EPassGetAdditionalPersonalDetails, "s:FullName l:OtherNames s:PersonalNumber s:DateOfBirth s:PlaceOfBirth s:PermanentAddress s:TelephoneNumber s:Profession s:Title s:PersonalSummary s:DocNumbers s:CustodyInfo s:TDNumbers s:ProofOfCitizenship")
TEXT_PARSER(EPassGetAdditionalDocumentDetails, "s:IssuingAuthority s:DateOfIssue l:OtherPeopleNames s:Endorsements s:TaxExitRequirements s:FrontImage s:RearImage s:PersonalizationTime s:SerialNumberOfPersonalizationSystem")
TEXT_PARSER(EPassGetIDLMandatoryTextElements, "s:FamilyName s:GivenNames s:DateOfBirth s:DateOfIssue s:DateOfExpiry s:IssuingCountry s:IssuingAuthority s:LicenseNumber l:Categories")
TEXT_PARSER(EPassGetEUIdlTextElements, "s:TypeApprovalNumber s:IssuingMemberState s:Surname s:OtherNames s:DateOfBirth s:PlaceOfBirth s:Nationality s:Gender s:DateOfIssue s:DateOfExpiry s:IssuingAuthority s:AdministrativeNumber s:DocumentNumber s:PlaceOfResidence l:Categories")
TEXT_PARSER(EPassGetIDLOptionalLicenseHolderDetails, "i:Gender i:Height i:Weight s:EyeColor s:HairColor s:PlaceOfBirth s:PlaceOfResidence")
TEXT_PARSER(EPassGetIDLOptionalIssuingAuthorityDetails, "s:AdministrativeNumber i:DocumentDiscriminator i:DataDiscriminator i:IssuerIDNumber")
TEXT_PARSER(EPassGetEIDSAMPersonalDetails, "s:Name s:SexCode s:EthnicCode s:BirthDate s:Address s:IdNumber s:Issuer s:EffectDate s:ExpiryDate")

/* ---------- image conversion: uncompressed BMP to PNG (stored deflate blocks) ---------- */
static uint32_t crc32_(uint32_t c, const unsigned char *p, long n)
{
    c = ~c;
    while (n--) { c ^= *p++; for (int k = 0; k < 8; k++) c = c >> 1 ^ (0xEDB88320 & -(c & 1)); }
    return ~c;
}
static void be32(unsigned char *p, uint32_t v) { p[0] = v >> 24; p[1] = v >> 16; p[2] = v >> 8; p[3] = v; }
static unsigned char *chunk(unsigned char *o, const char *type, const unsigned char *data, long n)
{
    be32(o, (uint32_t)n); memcpy(o + 4, type, 4); memcpy(o + 8, data, n);
    be32(o + 8 + n, crc32_(0, o + 4, n + 4));
    return o + 12 + n;
}

int EPassConvertImage(int sourceFormat, int size, const unsigned char *src, int targetFormat, int *outSize, unsigned char **out, void **h)
{
    *h = NULL;
    if (sourceFormat != 1 || targetFormat != 2) return fail(NOTSUP, "conversion %d to %d not supported", sourceFormat, targetFormat);
    if (size < 54 || src[0] != 'B' || src[1] != 'M') return fail(DECODING, "not a BMP");
    int32_t off = *(int32_t *)(src + 10), w = *(int32_t *)(src + 18), hgt = *(int32_t *)(src + 22);
    int bpp = src[28], rows = hgt < 0 ? -hgt : hgt, stride = (w * bpp / 8 + 3) & ~3;
    if ((bpp != 24 && bpp != 32) || *(int32_t *)(src + 30) != 0 || w <= 0 || off + (long)stride * rows > size) return fail(DECODING, "BMP not uncompressed RGB");
    long rawN = (long)rows * (1 + 3 * w), blocks = rawN / 65535 + 1, a = 1, b = 0;
    unsigned char *raw = malloc(rawN), *z = malloc(rawN + 5 * blocks + 6), *png = malloc(rawN + 5 * blocks + 64), *o = png + 8, ihdr[13] = {0};
    for (int y = 0; y < rows; y++) {
        const unsigned char *line = src + off + (long)stride * (hgt < 0 ? y : rows - 1 - y);
        unsigned char *d = raw + (long)y * (1 + 3 * w);
        *d++ = 0;
        for (int x = 0; x < w; x++, d += 3) { d[0] = line[x * bpp / 8 + 2]; d[1] = line[x * bpp / 8 + 1]; d[2] = line[x * bpp / 8]; }
    }
    long zn = 0;
    z[zn++] = 0x78; z[zn++] = 0x01;
    for (long p = 0; p < rawN || p == 0; p += 65535) {
        long n = rawN - p < 65535 ? rawN - p : 65535;
        z[zn++] = p + n >= rawN;
        z[zn++] = n & 0xff; z[zn++] = n >> 8; z[zn++] = ~n & 0xff; z[zn++] = (~n >> 8) & 0xff;
        memcpy(z + zn, raw + p, n); zn += n;
        if (n == 0) break;
    }
    for (long i = 0; i < rawN; i++) { a = (a + raw[i]) % 65521; b = (b + a) % 65521; }
    be32(z + zn, (uint32_t)(b << 16 | a)); zn += 4;
    memcpy(png, "\x89PNG\r\n\x1a\n", 8);
    be32(ihdr, w); be32(ihdr + 4, rows); ihdr[8] = 8; ihdr[9] = 2;
    o = chunk(o, "IHDR", ihdr, 13);
    o = chunk(o, "IDAT", z, zn);
    o = chunk(o, "IEND", NULL, 0);
    *outSize = (int)(o - png);
    *out = hold(h, png, o - png);
    free(raw); free(z); free(png);
    say(2, 4, "image converted: BMP %dx%d to PNG", w, rows);
    return OK;
}

/* ---------- passive authentication (EPass) ---------- */
static int check_file(chip *p, int file, node **given, int ngiven, int **out)
{
    int res[6];
    if (!p->access) return fail(E_DENIED, "access denied");
    if (!doc_has(file_name(file) ? file_name(file) : "-") || (file != 1 && file != 8)) return fail(E_NOFILE, "no signed file %d", file);
    passive(given, ngiven, paStore, res);
    for (int i = 0; i < 6; i++) *out[i] = res[i];
    say(4, 3, "file signature: trust %d, DS signature %d, signature %d, digests %d", res[0], res[1], res[2], res[3]);
    return OK;
}

int EPassCheckFileSignature(chip *p, int file, int fetch, int *a, int *b, int *c, int *d, int *e, int *f)
{
    int *r[6] = {a, b, c, d, e, f};
    return check_file(p, file, NULL, 0, r);
}

int EPassCheckFileSignatureWithCSCACertificates(chip *p, int file, int count, unsigned char **certs, int *sizes, int *a, int *b, int *c, int *d, int *e, int *f)
{
    int *r[6] = {a, b, c, d, e, f};
    node *given[32];
    int n = count < 32 ? count : 32;
    for (int i = 0; i < n; i++) given[i] = cert_new(T_X509, certs[i], sizes[i]);
    int res = check_file(p, file, given, n, r);
    for (int i = 0; i < n; i++) nfree(given[i]);
    return res;
}

int EPassGetDocumentSignerCertificate(chip *p, int file, int *size, unsigned char **cert, int *signerIdSize, char **signerId)
{
    long n;
    free(p->ds);
    p->ds = NULL;
    int r = chip_read(p, "DS", &p->ds, &n);
    if (r) return fail(r, "no document signer certificate");
    *cert = p->ds; *size = (int)n;
    *signerId = NULL; *signerIdSize = 0;
    return OK;
}

int EPassCheckDatagroupHash(chip *p, int dg, int *result)
{
    char stored[80], computed[80];
    if (!p->access) return fail(E_DENIED, "access denied");
    *result = dg_check(dg, stored, computed);
    return OK;
}

/* ---------- certificate store (EPass) ---------- */
int EPassSaveCertificateDatabase(const char *file)
{
    FILE *f = file ? fopen(file, "wb") : NULL;
    if (!f) return fail(WRITEFAILED, "cannot write %s", file ? file : "(null)");
    for (int i = 0; i < nstore; i++) {
        int head[3] = {(int)store[i]->type, store[i]->len, store[i]->keylen};
        fwrite(head, sizeof(head), 1, f);
        fwrite(store[i]->v, 1, store[i]->len, f);
        fwrite(store[i]->key, 1, store[i]->keylen, f);
    }
    fclose(f);
    return OK;
}

int EPassLoadCertificateDatabase(const char *file)
{
    long n, p = 0;
    unsigned char *d = stub_read_file(file, &n);
    node *c;
    if (!d) return fail(FILENOTFOUND, "cannot read %s", file ? file : "(null)");
    while (p + 12 <= n) {
        int *head = (int *)(d + p);
        if (p + 12 + head[1] + head[2] > n) break;
        if (cert_add((uint64_t)head[0], d + p + 12, head[1], &c) == OK && head[2]) {
            c->key = malloc(head[2]); memcpy(c->key, d + p + 12 + head[1], head[2]); c->keylen = head[2];
        }
        p += 12 + head[1] + head[2];
    }
    free(d);
    return p == n ? OK : fail(DECODING, "certificate database %s damaged", file);
}

int EPassAddCVCertificate(const unsigned char *data, int n, node **ref) { return cert_add(T_CV, data, n, ref); }
int EPassAddX509Certificate(const unsigned char *data, int n, node **ref) { return cert_add(T_X509, data, n, ref); }

int EPassSetCVCertificateKey(node *c, const unsigned char *key, int n)
{
    if (!c || c->type != T_CV) return fail(INVREF, "not a CV certificate");
    free(c->key);
    c->key = malloc(n); memcpy(c->key, key, n); c->keylen = n;
    return OK;
}

static int certs_of(uint64_t type, node *parent, int index, int *count, node **out)
{
    int n;
    node *c = parent ? child(parent, index, &n) : store_item(type, index);
    if (count) *count = parent ? n : store_count(type);
    if (out) *out = c;
    return OK;
}

int EPassGetCVCertificateCount(node *parent, int *count) { return certs_of(T_CV, parent, -1, count, NULL); }
int EPassGetCVCertificate(node *parent, int index, node **c) { return certs_of(T_CV, parent, index, NULL, c); }
int EPassGetX509CertificateCount(node *parent, int *count) { return certs_of(T_X509, parent, -1, count, NULL); }
int EPassGetX509Certificate(node *parent, int index, node **c) { return certs_of(T_X509, parent, index, NULL, c); }
int EPassRemoveCertificate(node *c) { return cert_remove(c); }
int EPassRemoveRevocationList(node *c) { return cert_remove(c); }
int EPassRemoveMasterList(node *c) { return cert_remove(c); }

static int raw_out(node *c, unsigned char *bytes, int len, void **data, int *size, void **h)
{
    *h = NULL;
    if (!c) return fail(INVREF, "no item");
    *size = len;
    *data = len ? hold(h, bytes, len) : NULL;
    return OK;
}

int EPassGetRawCertificate(node *c, void **data, int *size, void **h) { return raw_out(c, c ? c->v : NULL, c ? c->len : 0, data, size, h); }
int EPassGetRawRevocationList(node *c, void **data, int *size, void **h) { return raw_out(c, c ? c->v : NULL, c ? c->len : 0, data, size, h); }
int EPassGetRawMasterList(node *c, void **data, int *size, void **h) { return raw_out(c, c ? c->v : NULL, c ? c->len : 0, data, size, h); }
int EPassGetPrivateKey(node *c, void **data, int *size, void **h) { return raw_out(c, c ? c->key : NULL, c ? c->keylen : 0, data, size, h); }

int EPassGetCVCertificateInfo(const unsigned char *data, int n, char **car, char **chr, char **country, char **from, char **until, int *terminalType, int *role, char **hash, int *keyLength, void **h)
{
    node *c = cert_new(T_CV, data, n);
    char **outs[6] = {car, chr, country, from, until, hash};
    const char *keys[6] = {"AuthorityReference", "HolderReference", "Country", "EffectiveDate", "ExpirationDate", "HashAlgorithm"};
    *h = NULL;
    for (int i = 0; i < 6; i++) *outs[i] = strcpy(hold(h, NULL, strlen(gets_(c, keys[i]))), gets_(c, keys[i]));
    *terminalType = atoi(gets_(c, "TerminalType"));
    *role = atoi(gets_(c, "HolderRole"));
    *keyLength = atoi(gets_(c, "KeyLength"));
    nfree(c);
    return OK;
}

int EPassGetX509CertificateInfo(const unsigned char *data, int n, const char **subject, const char **issuer, const char **country)
{
    static node *last;
    nfree(last);
    last = cert_new(T_X509, data, n);
    *subject = gets_(last, "SubjectCommon");
    *issuer = gets_(last, "IssuerCommon");
    *country = gets_(last, "SubjectCountry");
    return OK;
}

int EPassAddRevocationList(const unsigned char *data, int n, node **ref) { return cert_add(T_RL, data, n, ref); }
int EPassAddMasterList(const unsigned char *data, int n, node **ref) { return cert_add(T_ML, data, n, ref); }
int EPassGetRevocationListCount(int *count) { *count = store_count(T_RL); return OK; }
int EPassGetMasterListCount(int *count) { *count = store_count(T_ML); return OK; }
int EPassGetRevocationList(int index, node **c) { return (*c = store_item(T_RL, index)) ? OK : fail(INVPARAM, "no revocation list %d", index); }
int EPassGetMasterList(int index, node **c) { return (*c = store_item(T_ML, index)) ? OK : fail(INVPARAM, "no master list %d", index); }
int EPassGetRevocationListInfo(node *c, const char **info) { if (!c) return fail(INVREF, "no item"); *info = gets_(c, "Info"); return OK; }
int EPassGetMasterListInfo(node *c, const char **info) { if (!c) return fail(INVREF, "no item"); *info = gets_(c, "Info"); return OK; }

/* ---------- ePass API (property tree) ---------- */
int ePassInitialize(void) { apiInit = 1; say(2, 3, "ePass initialized"); return OK; }
int ePassTerminate(void) { if (!apiInit) return fail(NOTINIT, "not initialized"); say(2, 3, "ePass terminated"); apiInit = 0; return OK; }

static int str_out(const char *s, char *buf, int *size)
{
    int need = (int)strlen(s) + 1;
    if (!buf || *size < need) { *size = need; return INSUFF; }
    memcpy(buf, s, need);
    *size = need;
    return OK;
}

int ePassGetLastErrorMessage(char *buf, int *size) { return str_out(lastError, buf, size); }

int ePassGetReaderCount(const char *type, int *count)
{
    const char *names[3];
    if (!apiInit) return fail(NOTINIT, "not initialized");
    *count = list_readers(type, names);
    return OK;
}

int ePassGetReader(const char *type, int index, char *buf, int *size)
{
    const char *names[3];
    int n = list_readers(type, names);
    return index < 0 || index >= n ? fail(INVPARAM, "no reader %d", index) : str_out(names[index], buf, size);
}

static int reader_state(const char *id)
{
    const char *doc = doc_reader();
    if (id && (!strcmp(id, "Any") || !strcmp(id, "AnyCL"))) return doc ? 1 : 0;
    if (reader_index(id) < 0) return -1;
    return doc && !strcmp(doc, id) ? 1 : 0;
}

/* waits until the reader's state differs from the state last reported, or the timeout */
int ePassGetReaderStateChanged(const char *id, int timeout)
{
    static char lastId[64];
    static int last = -3;
    int state = reader_state(id);
    if (strcmp(lastId, id ? id : "")) { snprintf(lastId, sizeof(lastId), "%s", id ? id : ""); last = -3; }
    for (int waited = 0; state == last && waited < timeout; waited += 20) {
        usleep(20000);
        state = reader_state(id);
    }
    return last = state;
}

int ePassWaitForPassport(const char *id, int timeout, char *buf, int *size)
{
    for (int waited = 0;; waited += 20) {
        const char *doc = doc_reader();
        if (doc && (!id || !strcmp(id, "Any") || !strcmp(id, "AnyCL") || !strcmp(id, doc))) return str_out(doc, buf, size);
        if (waited >= timeout) return str_out("", buf, size);
        usleep(20000);
    }
}

int ePassDestroyHandle(node *h)
{
    if (!h) return fail(INVREF, "no handle");
    for (int i = 0; i < nstore; i++) if (store[i] == h) return OK;
    nfree(h);
    return OK;
}

int ePassGetCertHandle(int64_t type, const unsigned char *data, int size, node **h)
{
    return cert_add(type == 0x1FFFF ? T_X509 : (uint64_t)type, data, size, h);
}

int ePassGetHandle(const char *identifier, uint64_t options, node **h)
{
    if (identifier && !strcmp(identifier, "Map")) { *h = nnew(T_MAP); return OK; }
    if (identifier && !strcmp(identifier, "List")) { *h = nnew(T_LIST); return OK; }
    if (!apiInit) return fail(NOTINIT, "not initialized");
    if (!identifier || (strcmp(identifier, "Any") && strcmp(identifier, "AnyCL") && reader_index(identifier) < 0))
        return fail(NODEV, "no supported device %s", identifier ? identifier : "(null)");
    *h = nnew(T_MAP);
    (*h)->proc = calloc(1, sizeof(chip));
    snprintf((*h)->proc->ident, sizeof((*h)->proc->ident), "%s", identifier);
    return OK;
}

/* the processor's Session view */
static void session(node *m, const char *what, int ok, uint64_t bit)
{
    chip *c = m->proc;
    node *s = nfind(m, "Session", NULL);
    if (!s) s = pmap(m, "Session", T_MAP);
    if (bit) { c->ok = ok ? c->ok | bit : c->ok & ~bit; c->failed = ok ? c->failed & ~bit : c->failed | bit; }
    if (what) pstr(s, what, ok ? "Succeeded" : "Failed");
    pint(s, "AuthSucceeded", (int64_t)c->ok);
    pint(s, "AuthFailed", (int64_t)c->failed);
    pint(s, "AppSelected", (int64_t)c->apps);
    pstr(s, "ReaderConnected", c->reader ? c->reader : "");
}

static chip *proc_of(node *h, int connected)
{
    return h && h->proc && (!connected || h->proc->connected) ? h->proc : NULL;
}

static int ePassConnection(node *h, uint64_t type)
{
    chip *c = proc_of(h, 0);
    const char *doc = doc_reader();
    if (!c) return fail(INVREF, "not a processor");
    if (type & 0x200000) { c->connected = 0; say(2, 3, "disconnected"); session(h, NULL, 0, 0); return OK; }
    if (!doc || (strcmp(c->ident, "Any") && strcmp(c->ident, "AnyCL") && strcmp(c->ident, doc))) return fail(CARDERR, "no document on %s", c->ident);
    c->reader = doc; c->connected = 1; c->access = c->ca = c->aa = c->ta = 0; c->apps = c->ok = c->failed = 0;
    pmap(h, "Session", T_MAP);
    say(2, 3, "connected to the document on %s", doc);
    session(h, NULL, 0, 0);
    return OK;
}

static int ePassSelectApp(node *h, uint64_t apps)
{
    chip *c = proc_of(h, 1);
    if (!c) return fail(CARDERR, "not connected");
    if (!(apps & 2)) return fail(SELECTFAILED, "the document has no application 0x%llx", (unsigned long long)apps);
    c->apps = 2;
    session(h, NULL, 0, 0);
    return OK;
}

static void security_view(node *h);
static void chip_views(node *h);

static int ePassAuthenticateEx(node *h, uint64_t types, const char *key, uint64_t keyType)
{
    chip *c = proc_of(h, 1);
    char secret[160];
    int r;
    if (!c) return fail(CARDERR, "not connected");
    if ((types & 4) && custom[1] && doc_has("CardAccess")) { /* PACE_Select answers the secret and its type */
        node *m = nnew(T_MAP);
        pstr(m, "Key", key ? key : "");
        pint(m, "KeyType", (int64_t)keyType);
        if (custom[1](customCtx[1], m) == OK) { snprintf(secret, sizeof(secret), "%s", gets_(m, "Key")); key = secret; keyType = (uint64_t)geti(m, "KeyType"); }
        nfree(m);
    }
    if (types & 0x0F) {
        int can = keyType == 2, protocol = (types & 4) && (doc_has("CardAccess") || can) ? 2 : (types & 1) ? 1 : (types & 2) ? 3 : 2;
        static const char *NAMES[4] = {"", "BAC", "PACE", "BAP"};
        r = access_with(c, protocol, key, can);
        if (r < 0) return fail(-r, "access control not possible");
        session(h, NAMES[protocol], r == V_VALID, protocol == 2 ? 4 : protocol == 1 ? 1 : 2);
        pstr(nfind(h, "Session", NULL), "UsedKey", can ? "CAN" : "MRZ");
        if (r != V_VALID) return fail(R_DENIED, "access control failed");
    }
    if (!c->access) return fail(R_DENIED, "access control not performed");
    if ((types & 0x100) && doc_has("DG14") && (r = key_dg_auth(c, 14, &c->ca)) >= 0) session(h, "CA", c->ca, 0x100);
    if ((types & 0x10) && doc_has("DG15") && (r = key_dg_auth(c, 15, &c->aa)) >= 0) session(h, "AA", c->aa, 0x10);
    if ((types & 0x200) && doc_has("CVCA") && (r = terminal_auth(c)) >= 0) session(h, "TA", c->ta, 0x200);
    if (types & 0x20) security_view(h);
    chip_views(h);
    return OK;
}

static int ePassAuthenticate(node *h, uint64_t types) { return ePassAuthenticateEx(h, types, NULL, 0); }

static const char *EF_NAMES[7][2] = {{"ATR", "ATRINFO"}, {"DIR", "DIR"}, {"CardAccess", "CARDACCESS"}, {"CardSecurity", "CARDSECURITY"}, {"SOD", "SOD"}, {"COM", "COM"}, {"CVCA", "CVCA"}};

static int ePassReadFiles(node *h, uint64_t files)
{
    chip *c = proc_of(h, 1);
    node *ef;
    unsigned char *f;
    long n;
    char name[8], key[8];
    if (!c) return fail(CARDERR, "not connected");
    if (!c->access && (files & ~(0x4000000000ULL))) return fail(R_DENIED, "access denied");
    if (!(ef = nfind(h, "EF", NULL))) ef = pmap(h, "EF", T_MAP);
    for (int i = 0; i < 16 + 7; i++) {
        if (!(files & (i < 16 ? 1ULL << i : 1ULL << (36 + i - 16)))) continue;
        snprintf(name, sizeof(name), "DG%d", i + 1);
        snprintf(key, sizeof(key), "DG%02d", i + 1);
        if (chip_read(c, i < 16 ? name : EF_NAMES[i - 16][0], &f, &n) == OK) {
            pblob(ef, i < 16 ? key : EF_NAMES[i - 16][1], f, n);
            free(f);
        }
    }
    chip_views(h);
    say(2, 3, "files read");
    return OK;
}

int ePassPerformEx(node *h, uint64_t scenario, uint64_t options, const char *key, uint64_t keyType)
{
    int light = scenario == 2 || scenario == 0x200, r;
    if ((r = ePassConnection(h, 0x100002)) || (r = ePassSelectApp(h, 0xFFFFFF)) || (r = ePassAuthenticateEx(h, light ? 0x0F : 0x31F, key, keyType)) ||
        (r = ePassReadFiles(h, ~0ULL)) || (r = ePassAuthenticate(h, 0x20)))
        return r;
    return options & 0x1000 ? OK : ePassConnection(h, 0x200010);
}

/* views built from the files the processor has read */
static void chip_views(node *h)
{
    node *ef = nfind(h, "EF", NULL), *x, *m;
    long l;
    const unsigned char *v;
    if ((m = pmap(h, "ChipInfo", T_MAP))) {
        pint(m, "AAAvailable", doc_has("DG15"));
        pint(m, "CAVersion", doc_has("DG14"));
        pint(m, "TAVersion", doc_has("CVCA"));
        pint(m, "EACVersion", doc_has("DG14") && doc_has("CVCA"));
    }
    if ((x = nfind(ef, "DG01", NULL)) && (v = tlv1(x->v, x->len, 0x5F1F, &l)) && l == 88) {
        char s[89], part[48];
        static const struct { const char *key; int at, n; } F[] = {{"DocumentCode", 0, 2}, {"Issuer", 2, 3}, {"HolderName", 5, 39}, {"DocumentNumber", 44, 9},
            {"DocumentNumberCheckDigit", 53, 1}, {"Nationality", 54, 3}, {"BirthDate", 57, 6}, {"BirthDateCheckDigit", 63, 1}, {"Sex", 64, 1},
            {"ExpiryDate", 65, 6}, {"ExpiryDateCheckDigit", 71, 1}, {"OptionalData", 72, 14}, {"CheckDigit", 86, 1}, {"CompositeCheckDigit", 87, 1}};
        memcpy(s, v, 88); s[88] = 0;
        m = pmap(h, "MRZData", T_MAP);
        pstr(m, "MRZ", s);
        pint(m, "IDFormat", 3);
        for (int i = 0; i < 14; i++) {
            snprintf(part, sizeof(part), "%.*s", F[i].n, s + F[i].at);
            for (int k = (int)strlen(part) - 1; k >= 0 && part[k] == '<'; k--) part[k] = 0;
            for (char *p = part; *p; p++) if (*p == '<') *p = ' ';
            pstr(m, F[i].key, part);
        }
    }
    if ((x = nfind(ef, "DG02", NULL))) {
        void *hd; int count, size, fmt, sub; unsigned char *data; char *ts;
        if (images(x->len, x->v, &count, &data, &size, &fmt, &sub, &ts, &hd) == OK && count) {
            m = pmap(h, "BiometricFace", T_MAP);
            pint(m, "ImageFormat", fmt);
            pblob(m, "Image", data, size);
        }
        EPassFree(hd);
    }
    /* text data groups: their Key=value lines, read as certificates are */
    if ((x = nfind(ef, "DG11", NULL))) nput(h, "AdditionalPersonalDetails", cert_new(T_MAP, x->v, x->len));
    if ((x = nfind(ef, "DG12", NULL))) nput(h, "AdditionalDocumentDetails", cert_new(T_MAP, x->v, x->len));
    if ((x = nfind(ef, "COM", NULL))) {
        char list[80] = "";
        int mask = dg_mask_com(), count = 0;
        m = pmap(h, "CommonData", T_MAP);
        for (int dg = 1; dg <= 16; dg++)
            if (mask & 1 << dg) snprintf(list + strlen(list), sizeof(list) - strlen(list), "%sDG%d", count++ ? "," : "", dg);
        pint(m, "Datagroups", count);
        pstr(m, "DatagroupList", list);
        v = tlv1(x->v, x->len, 0x5F01, &l);
        pstr(m, "LDSVersion", ""); if (v) nput(m, "LDSVersion", val(T_STR, v, l, 0));
        v = tlv1(x->v, x->len, 0x5F36, &l);
        pstr(m, "UnicodeVersion", ""); if (v) nput(m, "UnicodeVersion", val(T_STR, v, l, 0));
    }
}

static void cert_view(node *m, const char *key, node *cert)
{
    node *c = pmap(m, key, T_MAP);
    pstr(c, "Subject", gets_(cert, "SubjectCommon"));
    pstr(c, "Issuer", gets_(cert, "IssuerCommon"));
    pstr(c, "CountryCode", gets_(cert, "SubjectCountry"));
    pstr(c, "ValidFrom", gets_(cert, "ValidFrom"));
    pstr(c, "ValidUntil", gets_(cert, "ValidUntil"));
    pblob(c, "SerialNumber", gets_(cert, "SerialNumber"), strlen(gets_(cert, "SerialNumber")));
    pblob(c, "Data", cert->v, cert->len);
}

/* ValidityCheckType of the ePass API from the EPass numbering */
static int check_type(int r, int period) { return r == V_VALID ? 1 : r == V_INVALID ? 0 : r == 2 ? (period ? 2 : 3) : 4; }

static void security_view(node *h)
{
    int r[6], count = 0, mask = dg_mask_sod();
    char list[80] = "", stored[80], computed[80];
    long dn;
    unsigned char *ds = doc_file("DS", &dn);
    node *m, *hashes, *csca;
    if (!doc_has("SOD")) return;
    m = pmap(h, "DocumentSecurity", T_MAP);
    hashes = pmap(m, "DatagroupHashes", T_LIST);
    for (int dg = 1; dg <= 16; dg++) {
        if (!(mask & 1 << dg)) continue;
        snprintf(list + strlen(list), sizeof(list) - strlen(list), "%sDG%d", count++ ? "," : "", dg);
        int match = dg_check(dg, stored, computed);
        node *e = pmap(hashes, NULL, T_MAP);
        pint(e, "Datagroup", dg);
        pstr(e, "HashStored", stored);
        pstr(e, "HashComputed", computed);
        pint(e, "Match", match == V_VALID ? 1 : match == V_INVALID ? 0 : -1);
    }
    pint(m, "Datagroups", count);
    pstr(m, "DatagroupList", list);
    pstr(m, "HashAlgorithm", "SHA-256");
    pint(m, "HashAlgoEnum", 2);
    pstr(m, "SecurityObjectType", "LDSSecurityObject");
    csca = passive(NULL, 0, 1, r);
    if (ds) { node *d = cert_new(T_X509, ds, dn); cert_view(m, "DSCertificate", d); nfree(d); }
    if (csca) cert_view(m, "CSCertificate", csca);
    node *v = pmap(m, "Validity", T_MAP);
    pint(v, "DigestCheckEnum", check_type(r[3], 0));
    pint(v, "FileSignatureCheck", check_type(r[2], 0));
    pint(v, "DSSignatureCheck", check_type(r[1], 0));
    pint(v, "DSPeriodCheckEnum", check_type(r[4], 1));
    pint(v, "CSPeriodCheckEnum", check_type(r[5], 1));
    int ok = r[0] == V_VALID && r[1] == V_VALID && r[2] == V_VALID && r[3] == V_VALID && r[4] == V_VALID;
    pint(v, "ResultEnum", ok);
    session(h, "PA", ok, 0x20);
    free(ds);
}

/* maps and lists */
static node *map_of(node *h) { return h ? h : root(); }

int ePassItemGetInfo(node *h, uint64_t *type, int *count)
{
    h = map_of(h);
    *type = h->type;
    *count = h->type >= T_MAP ? h->n : h->len;
    return OK;
}

int ePassMapGetKey(node *h, int index, char *buf, int *size)
{
    h = map_of(h);
    if (index < 0 || index >= h->n) return fail(INVPARAM, "no key %d", index);
    return str_out(h->keys[index] ? h->keys[index] : "", buf, size);
}

static node *prop(node *h, const char *key, uint64_t type, int *r)
{
    node *x = nfind(map_of(h), key ? key : "", NULL);
    *r = !x ? NOTFOUND : type && x->type != type ? INVPARAM : OK;
    if (*r == INVPARAM) fail(INVPARAM, "%s is of type 0x%x", key, (unsigned)x->type);
    return *r ? NULL : x;
}

int ePassMapGetPropertyInfo(node *h, const char *key, uint64_t *type, int *count)
{
    int r;
    node *x = prop(h, key, 0, &r);
    if (x) { *type = x->type; *count = x->type >= T_MAP ? x->n : x->len; }
    return r;
}

int ePassMapGetPropertyHandle(node *h, const char *key, node **out)
{
    int r;
    node *x = prop(h, key, 0, &r);
    if (x && x->type < T_MAP) return fail(INVPARAM, "%s is a value", key);
    if (x) { x->refs++; *out = x; }
    return r;
}

static void json_text(FILE *f, const unsigned char *s, long n, int hex)
{
    fputc('"', f);
    for (long i = 0; i < n; i++)
        fprintf(f, hex ? "%02X" : s[i] == '"' || s[i] == '\\' ? "\\%c" : s[i] < ' ' ? "\\u%04x" : "%c", s[i]);
    fputc('"', f);
}

/* a map as indented JSON, data as hex: its "prettyJSON" unless it holds such a key */
static void json(FILE *f, node *x, int depth)
{
    if (x->type == T_INT) fprintf(f, "%lld", (long long)x->i);
    else if (x->type == T_DBL) fprintf(f, "%g", x->d);
    else if (x->type < T_MAP) json_text(f, x->v, x->len, x->type == T_BLOB);
    else {
        fputc(x->type == T_LIST ? '[' : '{', f);
        for (int i = 0; i < x->n; i++) {
            fprintf(f, "%s\n%*s", i ? "," : "", 2 * depth + 2, "");
            if (x->keys[i]) { json_text(f, (unsigned char *)x->keys[i], strlen(x->keys[i]), 0); fputs(": ", f); }
            json(f, x->kids[i], depth + 1);
        }
        fprintf(f, "%s%*s%c", x->n ? "\n" : "", x->n ? 2 * depth : 0, "", x->type == T_LIST ? ']' : '}');
    }
}

int ePassMapGetPropertyString(node *h, const char *key, char *buf, int *size)
{
    int r;
    char num[32], *text;
    size_t n;
    node *x = prop(h, key, 0, &r);
    if (!x && key && !strcmp(key, "prettyJSON")) {
        FILE *f = open_memstream(&text, &n);
        json(f, map_of(h), 0);
        fclose(f);
        r = str_out(text, buf, size);
        free(text);
        return r;
    }
    if (x && x->type == T_INT) { snprintf(num, sizeof(num), "%lld", (long long)x->i); return str_out(num, buf, size); }
    if (x && x->type != T_STR) return fail(INVPARAM, "%s is no text", key);
    return x ? str_out((char *)x->v, buf, size) : r;
}

int ePassMapGetPropertyInt(node *h, const char *key, int *value)
{
    int r;
    node *x = prop(h, key, T_INT, &r);
    if (x) *value = (int)x->i;
    return r;
}

int ePassMapGetPropertyDouble(node *h, const char *key, double *value)
{
    int r;
    node *x = prop(h, key, 0, &r);
    if (x && x->type != T_DBL && x->type != T_INT) return fail(INVPARAM, "%s is no number", key);
    if (x) *value = x->type == T_DBL ? x->d : (double)x->i;
    return x ? OK : r;
}

static int blob_out(node *x, unsigned char *buf, int *size)
{
    if (!buf || *size < x->len) { *size = x->len; return INSUFF; }
    memcpy(buf, x->v, x->len);
    *size = x->len;
    return OK;
}

int ePassMapGetPropertyBLOB(node *h, const char *key, unsigned char *buf, int *size)
{
    int r;
    node *x = prop(h, key, 0, &r);
    if (x && x->type != T_BLOB && x->type != T_STR) return fail(INVPARAM, "%s is no data", key);
    return x ? blob_out(x, buf, size) : r;
}

static int settable(node *h, const char *key)
{
    h = map_of(h);
    if (h->type != T_MAP && !(h->type & 0x10000)) return fail(INVPARAM, "not a map");
    return key ? OK : fail(INVPARAM, "no key");
}

int ePassMapSetPropertyItem(node *h, const char *key, node *item)
{
    int r = item ? settable(h, key) : fail(INVREF, "no item");
    if (!r) nput(map_of(h), key, ncopy(item));
    return r;
}

int ePassMapSetPropertyString(node *h, const char *key, const char *value)
{
    int r = settable(h, key);
    if (!r) pstr(map_of(h), key, value ? value : "");
    return r;
}

int ePassMapSetPropertyInt(node *h, const char *key, int value)
{
    int r = settable(h, key);
    if (!r) pint(map_of(h), key, value);
    return r;
}

int ePassMapSetPropertyDouble(node *h, const char *key, double value)
{
    int r = settable(h, key);
    if (!r) nput(map_of(h), key, nnew(T_DBL))->d = value;
    return r;
}

int ePassMapSetPropertyBLOB(node *h, const char *key, const unsigned char *data, int size)
{
    int r = settable(h, key);
    if (!r) pblob(map_of(h), key, data, size);
    return r;
}

static node *item(node *h, int index, int *r)
{
    *r = !h || h->type != T_LIST ? fail(INVREF, "not a list") : index < 0 || index >= h->n ? NOTFOUND : OK;
    return *r ? NULL : h->kids[index];
}

int ePassListGetIndexedInfo(node *h, int index, uint64_t *type, int *count)
{
    int r;
    node *x = item(h, index, &r);
    if (x) { *type = x->type; *count = x->type >= T_MAP ? x->n : x->len; }
    return r;
}

int ePassListGetIndexedHandle(node *h, int index, node **out)
{
    int r;
    node *x = item(h, index, &r);
    if (x && x->type < T_MAP) return fail(INVPARAM, "item %d is a value", index);
    if (x) { x->refs++; *out = x; }
    return r;
}

int ePassListGetIndexedString(node *h, int index, char *buf, int *size)
{
    int r;
    node *x = item(h, index, &r);
    if (x && x->type != T_STR && x->type != T_BLOB) return fail(INVPARAM, "item %d is no text", index);
    return x ? str_out(x->v ? (char *)x->v : "", buf, size) : r;
}

int ePassListGetIndexedBLOB(node *h, int index, unsigned char *buf, int *size)
{
    int r;
    node *x = item(h, index, &r);
    if (x && x->type != T_STR && x->type != T_BLOB) return fail(INVPARAM, "item %d is no data", index);
    return x ? blob_out(x, buf, size) : r;
}

int ePassListSetIndexedBLOB(node *h, int index, const unsigned char *data, int size)
{
    if (!h || h->type != T_LIST) return fail(INVREF, "not a list");
    if (index < 0) return fail(INVPARAM, "index %d", index);
    while (h->n <= index) nput(h, NULL, val(T_BLOB, "", 0, 0));
    nfree(h->kids[index]);
    h->kids[index] = val(T_BLOB, data, size, 0);
    return OK;
}

int ePassCertStoreCount(int64_t type, int *count) { *count = store_count((uint64_t)type); return OK; }

int ePassCertStoreGetHandle(int64_t type, int index, node **h)
{
    return (*h = store_item((uint64_t)type, index)) ? OK : fail(INVPARAM, "no store item %d of type 0x%llx", index, (long long)type);
}

int ePassCertStoreGetInfo(node *h, int64_t *type, int *count)
{
    if (!h || !(h->type & 0x10000)) return fail(INVREF, "not a store item");
    *type = (int64_t)h->type;
    child(h, -1, count);
    return OK;
}

int ePassCertStoreGetChild(node *h, int index, node **out)
{
    int n;
    if (!h || !(h->type & 0x10000)) return fail(INVREF, "not a store item");
    return (*out = child(h, index, &n)) ? OK : fail(INVPARAM, "no child %d", index);
}

int ePassSetCustomInterface(uint64_t type, CustomFn fn, void *ctx)
{
    static const uint64_t TYPES[5] = {0x1, 0x10, 0x100, 0x1000, 0x2000};
    for (int i = 0; i < 5; i++)
        if (TYPES[i] == type) { custom[i] = fn; customCtx[i] = ctx; return OK; }
    return fail(INVPARAM, "no custom interface 0x%llx", (unsigned long long)type);
}
