/*
 * Stand-in for the native Bluetooth LE plugin ("plugin") that src/BLEClient/ClientWrapper.cs imports:
 * a virtual sensor. It exports the same functions (cdecl, strings as UTF-16 with their char counts)
 * and, for tests and the player, the vs_* functions that set what the virtual sensor shows:
 * devices found by a scan, characteristic values answered to reads, the writes it received, and
 * the values (sensor messages) it notifies to the registered callback.
 *
 * Callbacks are called on the caller's thread, after the state lock is released, except the state a
 * link reaches (connected, disconnected), which comes a little later from a worker thread, as from a
 * real link. The game's side (DRANOFENConnector) hands every callback on to the main thread itself.
 *
 * Built by stubs/Stubs.csproj (target BuildPlugin) with: cc -shared -fPIC -O2 -o libplugin.so plugin.c -lpthread
 */
#include <pthread.h>
#include <stdint.h>
#include <stdlib.h>
#include <string.h>
#include <strings.h>
#include <time.h>

#define EXPORT __attribute__((visibility("default")))

typedef uint16_t wchar16;

/* Callback types, matching the delegates in ClientWrapper. */
typedef void (*scan_state_cb)(int state);
typedef void (*scan_result_cb)(const wchar16 *addr, int addrLength, const wchar16 *name, int nameLength, int rssi);
typedef void (*connection_state_cb)(int state);
typedef void (*service_discovered_cb)(int type, const wchar16 *uuid, int uuidLength);
typedef void (*value_changed_cb)(const wchar16 *uuid, int uuidLength, const wchar16 *hexValue, int hexLength);
typedef void (*notification_cb)(const wchar16 *uuid, int uuidLength, const uint8_t *value, int valueLength);
typedef void (*progress_cb)(int state, int total, int current);

/* Connection states as ClientWrapper's callers read them. */
enum { STATE_DISCONNECTED = 0, STATE_CONNECTING = 1, STATE_CONNECTED = 2, STATE_DISCONNECTING = 3 };
/* Kinds of the service-discovered callback (BLEClient.ServiceDiscoveredType). */
enum { DISCOVERED_SERVICE = 0, DISCOVERED_CHARACTERISTIC = 1 };
/* States of the chunk-write progress callback (DRANOFENConnector.UpdateBegin, /work/notes/protocol.md). */
enum { UPDATE_BEGIN_ERROR = -1, UPDATE_BEGIN_NONE_UPDATEABLE = 0, UPDATE_BEGIN_PROCESS = 1 };
/* Steps in which a chunk write reports its progress. */
#define CHUNK_STEPS 10

#define MAX_TEXT 128

typedef struct {
    char name[MAX_TEXT];
    char address[MAX_TEXT];
    int rssi;
} device_t;

typedef struct {
    char uuid[MAX_TEXT];
    uint8_t *value;
    int length;
    int notifying;
} characteristic_t;

typedef struct {
    char uuid[MAX_TEXT];
    char filename[MAX_TEXT]; /* empty for a plain write */
    uint8_t *value;
    int length;
} write_t;

static pthread_mutex_t lock = PTHREAD_MUTEX_INITIALIZER;

static scan_state_cb on_scan_state;
static scan_result_cb on_scan_result;
static connection_state_cb on_connection_state;
static service_discovered_cb on_service_discovered;
static value_changed_cb on_value_changed;
static notification_cb on_notification;

static int opened;
static int scanning;
static int filter;
static int state = STATE_DISCONNECTED;
static int connected_device = -1;

static device_t *devices;
static int device_count;
static characteristic_t *chars;
static int char_count;
static write_t *writes;
static int write_count;

/* The service and the characteristics the sensor offers, discovered in this order. */
static const char *SERVICE_UUID = "86602000-6b7e-439a-bdd1-489a3213e9bb";
static const char *STANDARD_CHARS[] = {
    "86602001-6b7e-439a-bdd1-489a3213e9bb", /* serial number (read) */
    "86602003-6b7e-439a-bdd1-489a3213e9bb", /* firmware versions (read) */
    "86602101-6b7e-439a-bdd1-489a3213e9bb", /* commands (write, notify) */
    "86602102-6b7e-439a-bdd1-489a3213e9bb", /* sensor messages (notify) */
    "86602201-6b7e-439a-bdd1-489a3213e9bb", /* firmware chunks (write) */
};
#define STANDARD_CHAR_COUNT ((int)(sizeof(STANDARD_CHARS) / sizeof(STANDARD_CHARS[0])))

/* ---- string helpers ---- */

/* UTF-16 (count chars) to a NUL-terminated ASCII/UTF-8 buffer; braces around a uuid are dropped. */
static void from_utf16(const wchar16 *s, int n, char *out, int cap)
{
    int j = 0;
    if (s == NULL || n < 0) n = 0;
    for (int i = 0; i < n && j < cap - 1; i++) {
        wchar16 c = s[i];
        if (c == 0) break;
        if (c == '{' || c == '}') continue;
        out[j++] = c < 0x80 ? (char)c : '?';
    }
    out[j] = 0;
}

/* NUL-terminated UTF-8 (ASCII expected) to a newly allocated NUL-terminated UTF-16 string. */
static wchar16 *to_utf16(const char *s, int *length)
{
    int n = (int)strlen(s);
    wchar16 *w = malloc(sizeof(wchar16) * (n + 1));
    for (int i = 0; i < n; i++) w[i] = (unsigned char)s[i];
    w[n] = 0;
    if (length) *length = n;
    return w;
}

static void copy_text(char *dst, const char *src)
{
    strncpy(dst, src ? src : "", MAX_TEXT - 1);
    dst[MAX_TEXT - 1] = 0;
}

/* ---- state helpers (called with the lock held) ---- */

static characteristic_t *find_char(const char *uuid, int create)
{
    for (int i = 0; i < char_count; i++)
        if (strcasecmp(chars[i].uuid, uuid) == 0) return &chars[i];
    if (!create) return NULL;
    chars = realloc(chars, sizeof(characteristic_t) * (char_count + 1));
    characteristic_t *c = &chars[char_count++];
    memset(c, 0, sizeof(*c));
    copy_text(c->uuid, uuid);
    return c;
}

static void set_value(characteristic_t *c, const uint8_t *value, int length)
{
    free(c->value);
    c->value = NULL;
    c->length = length > 0 ? length : 0;
    if (c->length > 0) {
        c->value = malloc(c->length);
        memcpy(c->value, value, c->length);
    }
}

static void record_write(const char *uuid, const char *filename, const uint8_t *value, int length)
{
    writes = realloc(writes, sizeof(write_t) * (write_count + 1));
    write_t *w = &writes[write_count++];
    copy_text(w->uuid, uuid);
    copy_text(w->filename, filename);
    w->length = length > 0 ? length : 0;
    w->value = NULL;
    if (w->length > 0) {
        w->value = malloc(w->length);
        memcpy(w->value, value, w->length);
    }
}

/* A device matches by its address, its whole name, or its name up to the first '-'. */
static int find_device(const char *key)
{
    for (int i = 0; i < device_count; i++) {
        const char *name = devices[i].name;
        const char *dash = strchr(name, '-');
        size_t prefix = dash ? (size_t)(dash - name) : strlen(name);
        if (strcmp(devices[i].address, key) == 0 || strcmp(name, key) == 0
            || (strlen(key) == prefix && strncmp(name, key, prefix) == 0))
            return i;
    }
    return -1;
}

/* ---- callback helpers (called without the lock) ---- */

static void report_device(scan_result_cb cb, const device_t *d)
{
    int addrLength, nameLength;
    wchar16 *addr = to_utf16(d->address, &addrLength);
    wchar16 *name = to_utf16(d->name, &nameLength);
    cb(addr, addrLength, name, nameLength, d->rssi);
    free(addr);
    free(name);
}

static void report_state(int newState)
{
    connection_state_cb cb;
    pthread_mutex_lock(&lock);
    state = newState;
    cb = on_connection_state;
    pthread_mutex_unlock(&lock);
    if (cb) cb(newState);
}

/* A link takes time to come up or go down: the state is set at once, and its callback comes from a
 * worker thread LINK_DELAY_MS later, so that the game hears the states in the order they happen
 * (the game hands each callback on through its own tasks). */
#define LINK_DELAY_MS 50

static void *report_state_thread(void *arg)
{
    connection_state_cb cb;
    int newState = (int)(intptr_t)arg;
    struct timespec delay = { 0, LINK_DELAY_MS * 1000000L };
    nanosleep(&delay, NULL);
    pthread_mutex_lock(&lock);
    cb = on_connection_state;
    pthread_mutex_unlock(&lock);
    if (cb) cb(newState);
    return NULL;
}

static void report_state_later(int newState)
{
    pthread_t thread;
    pthread_mutex_lock(&lock);
    state = newState;
    pthread_mutex_unlock(&lock);
    if (pthread_create(&thread, NULL, report_state_thread, (void *)(intptr_t)newState) == 0)
        pthread_detach(thread);
}

static void report_value(value_changed_cb cb, const char *uuid, const uint8_t *value, int length)
{
    static const char HEX[] = "0123456789ABCDEF";
    int uuidLength;
    wchar16 *wuuid = to_utf16(uuid, &uuidLength);
    wchar16 *hex = malloc(sizeof(wchar16) * (2 * length + 1));
    for (int i = 0; i < length; i++) {
        hex[2 * i] = HEX[value[i] >> 4];
        hex[2 * i + 1] = HEX[value[i] & 15];
    }
    hex[2 * length] = 0;
    cb(wuuid, uuidLength, hex, 2 * length);
    free(wuuid);
    free(hex);
}

/* ---- exported functions imported by ClientWrapper ---- */

EXPORT int _setScanStateChangedHandler(scan_state_cb cb)
{
    pthread_mutex_lock(&lock);
    on_scan_state = cb;
    pthread_mutex_unlock(&lock);
    return 0;
}

EXPORT int _setScanResultHandler(scan_result_cb cb)
{
    pthread_mutex_lock(&lock);
    on_scan_result = cb;
    pthread_mutex_unlock(&lock);
    return 0;
}

EXPORT int _setConnectionStateChangedHandler(connection_state_cb cb)
{
    pthread_mutex_lock(&lock);
    on_connection_state = cb;
    pthread_mutex_unlock(&lock);
    return 0;
}

EXPORT int _setServiceDiscoveredHandler(service_discovered_cb cb)
{
    pthread_mutex_lock(&lock);
    on_service_discovered = cb;
    pthread_mutex_unlock(&lock);
    return 0;
}

EXPORT int _setCharacteristicValueChangedHandler(value_changed_cb cb)
{
    pthread_mutex_lock(&lock);
    on_value_changed = cb;
    pthread_mutex_unlock(&lock);
    return 0;
}

EXPORT int _setNotificationHandler(notification_cb cb)
{
    pthread_mutex_lock(&lock);
    on_notification = cb;
    pthread_mutex_unlock(&lock);
    return 0;
}

EXPORT int _open(void)
{
    pthread_mutex_lock(&lock);
    opened = 1;
    pthread_mutex_unlock(&lock);
    return 0;
}

EXPORT int _disconnect(void);
EXPORT int _stopScan(void);

EXPORT int _close(void)
{
    _stopScan();
    _disconnect();
    pthread_mutex_lock(&lock);
    opened = 0;
    pthread_mutex_unlock(&lock);
    return 0;
}

/* Reports every device known now; devices added later while the scan runs are reported as added. */
EXPORT int _startScan(int enableFilter)
{
    scan_state_cb stateCb;
    scan_result_cb resultCb;
    device_t *found = NULL;
    int count;

    pthread_mutex_lock(&lock);
    if (!opened) {
        pthread_mutex_unlock(&lock);
        return -1;
    }
    scanning = 1;
    filter = enableFilter;
    stateCb = on_scan_state;
    resultCb = on_scan_result;
    count = device_count;
    if (count > 0) {
        found = malloc(sizeof(device_t) * count);
        memcpy(found, devices, sizeof(device_t) * count);
    }
    pthread_mutex_unlock(&lock);

    if (stateCb) stateCb(1);
    if (resultCb)
        for (int i = 0; i < count; i++) report_device(resultCb, &found[i]);
    free(found);
    return 0;
}

EXPORT int _stopScan(void)
{
    scan_state_cb cb;
    int was;
    pthread_mutex_lock(&lock);
    was = scanning;
    scanning = 0;
    cb = on_scan_state;
    pthread_mutex_unlock(&lock);
    if (was && cb) cb(0);
    return 0;
}

/* Connects to the device named (by address, whole name or name before '-'): CONNECTING, then CONNECTED.
 * Returns 0, or -1 (no state change) when the plugin is not open, a link is up, or no such device is near. */
EXPORT int _connect(const wchar16 *addr, int addrLength)
{
    char key[MAX_TEXT];
    int index;
    from_utf16(addr, addrLength, key, sizeof(key));

    pthread_mutex_lock(&lock);
    index = find_device(key);
    if (!opened || index < 0 || state == STATE_CONNECTED || state == STATE_CONNECTING) {
        pthread_mutex_unlock(&lock);
        return -1;
    }
    pthread_mutex_unlock(&lock);

    report_state(STATE_CONNECTING);
    pthread_mutex_lock(&lock);
    connected_device = index;
    for (int i = 0; i < char_count; i++) chars[i].notifying = 0;
    pthread_mutex_unlock(&lock);
    report_state_later(STATE_CONNECTED);
    return 0;
}

EXPORT int _disconnect(void)
{
    int was;
    pthread_mutex_lock(&lock);
    was = state;
    pthread_mutex_unlock(&lock);
    if (was == STATE_DISCONNECTED) return -1;
    report_state(STATE_DISCONNECTING);
    pthread_mutex_lock(&lock);
    connected_device = -1;
    for (int i = 0; i < char_count; i++) chars[i].notifying = 0;
    pthread_mutex_unlock(&lock);
    report_state_later(STATE_DISCONNECTED);
    return 0;
}

/* Reports the sensor's service, then each of its characteristics (the standard ones and any set). */
EXPORT int _discoverServices(void)
{
    service_discovered_cb cb;
    char **uuids;
    int count = 0, length;

    pthread_mutex_lock(&lock);
    if (state != STATE_CONNECTED) {
        pthread_mutex_unlock(&lock);
        return -1;
    }
    cb = on_service_discovered;
    for (int i = 0; i < STANDARD_CHAR_COUNT; i++) find_char(STANDARD_CHARS[i], 1);
    uuids = malloc(sizeof(char *) * char_count);
    for (int i = 0; i < char_count; i++) uuids[count++] = strdup(chars[i].uuid);
    pthread_mutex_unlock(&lock);

    if (cb) {
        wchar16 *w = to_utf16(SERVICE_UUID, &length);
        cb(DISCOVERED_SERVICE, w, length);
        free(w);
    }
    for (int i = 0; i < count; i++) {
        if (cb) {
            wchar16 *w = to_utf16(uuids[i], &length);
            cb(DISCOVERED_CHARACTERISTIC, w, length);
            free(w);
        }
        free(uuids[i]);
    }
    free(uuids);
    return 0;
}

static int set_notifying(const wchar16 *uuid, int uuidLength, int on)
{
    char key[MAX_TEXT];
    if (uuid == NULL) return -1; /* the argument-less overload is not supported */
    from_utf16(uuid, uuidLength, key, sizeof(key));
    pthread_mutex_lock(&lock);
    if (state != STATE_CONNECTED) {
        pthread_mutex_unlock(&lock);
        return -1;
    }
    find_char(key, 1)->notifying = on;
    pthread_mutex_unlock(&lock);
    return 0;
}

EXPORT int _enableNotification(const wchar16 *uuid, int uuidLength)
{
    return set_notifying(uuid, uuidLength, 1);
}

EXPORT int _disableNotification(const wchar16 *uuid, int uuidLength)
{
    return set_notifying(uuid, uuidLength, 0);
}

/* Two passes, as ClientWrapper.Read calls it. First, with *value NULL: sets *valueLength to the
 * value's byte count n and returns n. Then, with a buffer of *valueLength + 1 bytes (ClientWrapper
 * allocates the count plus one for a 0 terminator): copies the n bytes (at most *valueLength), puts
 * the 0 terminator after them, sets *valueLength to the bytes now in the buffer (n + 1: the size
 * that SizeParamIndex = 3 on _read's array hands back to .NET) and returns n.
 * Returns 0 for an unknown or empty characteristic, -1 when no sensor is connected. */
EXPORT int _read(const wchar16 *uuid, int uuidLength, uint8_t **value, int *valueLength)
{
    char key[MAX_TEXT];
    characteristic_t *c;
    int n;
    from_utf16(uuid, uuidLength, key, sizeof(key));

    pthread_mutex_lock(&lock);
    if (state != STATE_CONNECTED) {
        pthread_mutex_unlock(&lock);
        return -1;
    }
    c = find_char(key, 0);
    n = c ? c->length : 0;
    if (value != NULL && *value != NULL && valueLength != NULL) {
        if (n > *valueLength) n = *valueLength;
        if (n < 0) n = 0;
        if (n > 0) memcpy(*value, c->value, n);
        (*value)[n] = 0;
        *valueLength = n + 1;
    } else if (valueLength != NULL) {
        *valueLength = n;
    }
    pthread_mutex_unlock(&lock);
    return n;
}

/* Records the write; returns 0, or -1 when no sensor is connected. */
EXPORT int _write(const wchar16 *uuid, int uuidLength, const uint8_t *value, int valueLength)
{
    char key[MAX_TEXT];
    from_utf16(uuid, uuidLength, key, sizeof(key));
    pthread_mutex_lock(&lock);
    if (state != STATE_CONNECTED) {
        pthread_mutex_unlock(&lock);
        return -1;
    }
    record_write(key, "", value, valueLength);
    pthread_mutex_unlock(&lock);
    return 0;
}

/* Records the chunk and reports its progress: PROCESS in CHUNK_STEPS steps (total, bytes sent), then
 * NONE_UPDATEABLE with current -1 when done. ERROR (total, 0) when no sensor is connected or the
 * chunk is empty. */
EXPORT int _writeChunk(const wchar16 *uuid, int uuidLength, const uint8_t *value, int valueLength,
                       const wchar16 *filename, int filenameLength, progress_cb cb)
{
    char key[MAX_TEXT], file[MAX_TEXT];
    int ok;
    from_utf16(uuid, uuidLength, key, sizeof(key));
    from_utf16(filename, filenameLength, file, sizeof(file));

    pthread_mutex_lock(&lock);
    ok = state == STATE_CONNECTED && value != NULL && valueLength > 0;
    if (ok) record_write(key, file[0] ? file : "-", value, valueLength);
    pthread_mutex_unlock(&lock);

    if (!ok) {
        if (cb) cb(UPDATE_BEGIN_ERROR, valueLength > 0 ? valueLength : 1, 0);
        return -1;
    }
    if (cb) {
        for (int step = 1; step <= CHUNK_STEPS; step++)
            cb(UPDATE_BEGIN_PROCESS, valueLength, (int)((int64_t)valueLength * step / CHUNK_STEPS));
        cb(UPDATE_BEGIN_NONE_UPDATEABLE, valueLength, -1);
    }
    return 0;
}

/* ---- vs_*: the virtual sensor's controls for tests and the player (UTF-8 strings) ---- */

/* Adds a sensor in range (or updates its rssi); a running scan reports it at once. */
EXPORT void vs_add_device(const char *name, const char *address, int rssi)
{
    scan_result_cb cb = NULL;
    device_t d;
    int index;
    pthread_mutex_lock(&lock);
    index = -1;
    for (int i = 0; i < device_count; i++)
        if (strcmp(devices[i].name, name) == 0) index = i;
    if (index < 0) {
        devices = realloc(devices, sizeof(device_t) * (device_count + 1));
        index = device_count++;
    }
    copy_text(devices[index].name, name);
    copy_text(devices[index].address, address && address[0] ? address : name);
    devices[index].rssi = rssi;
    d = devices[index];
    if (scanning) cb = on_scan_result;
    pthread_mutex_unlock(&lock);
    if (cb) report_device(cb, &d);
}

/* The sensor ends the link on its own side: DISCONNECTED is reported. */
EXPORT void vs_drop_link(void)
{
    pthread_mutex_lock(&lock);
    if (state == STATE_DISCONNECTED) {
        pthread_mutex_unlock(&lock);
        return;
    }
    connected_device = -1;
    for (int i = 0; i < char_count; i++) chars[i].notifying = 0;
    pthread_mutex_unlock(&lock);
    report_state(STATE_DISCONNECTED);
}

/* Sets the value that reads of a characteristic return (serial number, firmware JSON, ...). */
EXPORT void vs_set_characteristic(const char *uuid, const uint8_t *value, int length)
{
    pthread_mutex_lock(&lock);
    set_value(find_char(uuid, 1), value, length);
    pthread_mutex_unlock(&lock);
}

/* The sensor sends a value on a characteristic: it becomes the value read, and reaches the
 * value-changed callback as a hex string. Returns 0 when delivered, -1 when no sensor is connected,
 * -2 when notification is not enabled on that characteristic, -3 when no callback is registered. */
EXPORT int vs_inject(const char *uuid, const uint8_t *value, int length)
{
    value_changed_cb cb;
    characteristic_t *c;
    char key[MAX_TEXT];
    copy_text(key, uuid);
    pthread_mutex_lock(&lock);
    if (state != STATE_CONNECTED) {
        pthread_mutex_unlock(&lock);
        return -1;
    }
    c = find_char(key, 1);
    set_value(c, value, length);
    if (!c->notifying) {
        pthread_mutex_unlock(&lock);
        return -2;
    }
    cb = on_value_changed;
    pthread_mutex_unlock(&lock);
    if (!cb) return -3;
    report_value(cb, key, value, length > 0 ? length : 0);
    return 0;
}

EXPORT int vs_is_notifying(const char *uuid)
{
    characteristic_t *c;
    int result;
    pthread_mutex_lock(&lock);
    c = find_char(uuid, 0);
    result = state == STATE_CONNECTED && c != NULL && c->notifying;
    pthread_mutex_unlock(&lock);
    return result;
}

/* 0 disconnected, 1 connecting, 2 connected, 3 disconnecting. */
EXPORT int vs_get_state(void)
{
    int result;
    pthread_mutex_lock(&lock);
    result = state;
    pthread_mutex_unlock(&lock);
    return result;
}

EXPORT int vs_is_scanning(void)
{
    int result;
    pthread_mutex_lock(&lock);
    result = scanning;
    pthread_mutex_unlock(&lock);
    return result;
}

/* Name of the connected device into name (cap bytes); returns its length, or -1 if none. */
EXPORT int vs_get_connected(char *name, int cap)
{
    int result = -1;
    pthread_mutex_lock(&lock);
    if (state == STATE_CONNECTED && connected_device >= 0) {
        result = (int)strlen(devices[connected_device].name);
        if (name && cap > 0) {
            strncpy(name, devices[connected_device].name, cap - 1);
            name[cap - 1] = 0;
        }
    }
    pthread_mutex_unlock(&lock);
    return result;
}

EXPORT int vs_write_count(void)
{
    int result;
    pthread_mutex_lock(&lock);
    result = write_count;
    pthread_mutex_unlock(&lock);
    return result;
}

/* Write number index: its uuid and file name (empty for a plain write, the file name for a chunk)
 * into the given buffers, at most dataCap bytes of its value into data. Returns the value's whole
 * length, or -1 for no such write. */
EXPORT int vs_get_write(int index, char *uuid, int uuidCap, char *filename, int filenameCap, uint8_t *data, int dataCap)
{
    int result = -1;
    pthread_mutex_lock(&lock);
    if (index >= 0 && index < write_count) {
        write_t *w = &writes[index];
        if (uuid && uuidCap > 0) {
            strncpy(uuid, w->uuid, uuidCap - 1);
            uuid[uuidCap - 1] = 0;
        }
        if (filename && filenameCap > 0) {
            strncpy(filename, w->filename, filenameCap - 1);
            filename[filenameCap - 1] = 0;
        }
        if (data && dataCap > 0 && w->length > 0) memcpy(data, w->value, w->length < dataCap ? w->length : dataCap);
        result = w->length;
    }
    pthread_mutex_unlock(&lock);
    return result;
}

EXPORT void vs_clear_writes(void)
{
    pthread_mutex_lock(&lock);
    for (int i = 0; i < write_count; i++) free(writes[i].value);
    free(writes);
    writes = NULL;
    write_count = 0;
    pthread_mutex_unlock(&lock);
}

/* Back to no devices, no values, no writes, no link, no scan. The registered
 * callbacks and the open state stay (they belong to the game's side); no callback is called. */
EXPORT void vs_reset(void)
{
    vs_clear_writes();
    pthread_mutex_lock(&lock);
    for (int i = 0; i < char_count; i++) free(chars[i].value);
    free(chars);
    chars = NULL;
    char_count = 0;
    free(devices);
    devices = NULL;
    device_count = 0;
    connected_device = -1;
    state = STATE_DISCONNECTED;
    scanning = 0;
    pthread_mutex_unlock(&lock);
}
