/*
 * Device stand-in: a plain cash drawer, electronic journal, line display and fiscal printer that
 * the driver's service objects reach through CashDrawerNativeAccess.dll,
 * ElectronicJournalNativeAccess.dll, LineDisplayNativeAccess.dll and FiscalPrinterNativeAccess.dll
 * (the build compiles this one source into the shared library for each name). It keeps each
 * opened device's state in memory, writes what the device would show or print to standard output,
 * returns UPOS result codes with a message, and calls the registered event callbacks. The
 * journal's medium is the text file journal.txt in the device's InstallFolderPath.
 * Strings cross as UTF-16; the buffers it returns are freed by DeleteBSTRBuffer.
 */
#include <pthread.h>
#include <stdarg.h>
#include <stdint.h>
#include <stdio.h>
#include <stdlib.h>
#include <string.h>
#include <time.h>
#include <unistd.h>

#define EXPORT __attribute__((visibility("default")))
typedef uint16_t wchar;
typedef int64_t currency; /* amounts scaled by 10000 */

enum { E_CLOSED = 101, E_NOTCLAIMED = 103, E_DISABLED = 105, E_ILLEGAL = 106, E_NOEXIST = 109,
       E_FAILURE = 111, E_EXTENDED = 114 };
enum { ESTATS_ERROR = 280, EEJ_EXISTING = 201, EEJ_UNINITIALIZED = 204, EFPTR_WRONG_STATE = 207 };
enum { CD, EJ, LD, FP };
enum { PS_MONITOR = 1, PS_RECEIPT = 2, PS_TOTAL = 3, PS_ENDING = 4, PS_NONFISCAL = 9 };
enum { EV_STATUS, EV_DIRECTIO, EV_DATA, EV_ERROR, EV_OUTPUT };

typedef void (*StatusCallback)(int, void *);
typedef void (*DirectIOCallback)(int, int *, wchar **, void *);
typedef void (*ErrorCallback)(int, int, int, int *, void *);

typedef struct { int kind, a, b, c; wchar *text; } Event;
typedef struct { int vr, vc, vh, vw, h, w, row, col, used; char *text; } Window;
typedef struct { int number, z, amount, refund, returned, voided; char date[9]; } Receipt;

typedef struct Device {
    int cls, claimed, enabled, frozen;
    char name[128], folder[1024], message[512], health[128], firmware[64];
    int keys[96], values[96], nprops;
    char *stat_names[8]; int stat_values[8], stat_upos[8], nstats;
    void *on_status, *on_directio, *on_data, *on_error, *on_output;
    Event queue[64]; int queued;
    /* cash drawer */
    int drawer_open;
    /* line display */
    Window win[5]; int current;
    /* electronic journal */
    pthread_t job; int job_running, job_print, job_cancel, output_id;
    char job_file[1024], job_from[256], job_to[256];
    /* fiscal printer */
    int state, rt, receipts, zreports, refund_pending, nreceipts;
    currency due, paid, returns, voids;
    Receipt done[256];
} Device;

/* ---------------------------------------------------------------- strings */

static char *narrow(const wchar *s)
{
    size_t n = 0;
    while (s && s[n]) n++;
    char *r = malloc(n * 3 + 1), *p = r;
    for (size_t i = 0; i < n; i++) {
        unsigned c = s[i];
        if (c < 0x80) *p++ = (char)c;
        else if (c < 0x800) { *p++ = (char)(0xC0 | c >> 6); *p++ = (char)(0x80 | (c & 0x3F)); }
        else { *p++ = (char)(0xE0 | c >> 12); *p++ = (char)(0x80 | (c >> 6 & 0x3F)); *p++ = (char)(0x80 | (c & 0x3F)); }
    }
    *p = 0;
    return r;
}

static wchar *widen(const char *s)
{
    size_t n = strlen(s), k = 0;
    wchar *r = malloc((n + 1) * sizeof(wchar));
    for (size_t i = 0; i < n; k++) {
        unsigned char c = (unsigned char)s[i];
        if (c < 0x80) { r[k] = c; i++; }
        else if (c < 0xE0 && i + 1 < n) { r[k] = (wchar)((c & 0x1F) << 6 | (s[i + 1] & 0x3F)); i += 2; }
        else if (i + 2 < n) { r[k] = (wchar)((c & 0x0F) << 12 | (s[i + 1] & 0x3F) << 6 | (s[i + 2] & 0x3F)); i += 3; }
        else { r[k] = '?'; i++; }
    }
    r[k] = 0;
    return r;
}

static void give(wchar **out, const char *s) { *out = widen(s); }

static void now(char *out, const char *format)
{
    time_t t = time(NULL);
    strftime(out, 32, format, localtime(&t));
}

static void show(Device *d, const char *format, ...)
{
    va_list args;
    va_start(args, format);
    printf("[%s] ", d->name);
    vprintf(format, args);
    printf("\n");
    fflush(stdout);
    va_end(args);
}

static int fail(Device *d, int *rcex, int code, int extended, const char *format, ...)
{
    va_list args;
    va_start(args, format);
    vsnprintf(d->message, sizeof d->message, format, args);
    va_end(args);
    *rcex = extended;
    return code;
}

static int ok(Device *d, int *rcex)
{
    d->message[0] = 0;
    *rcex = 0;
    return 0;
}

/* ---------------------------------------------------------------- properties and statistics */

static int *prop(Device *d, int index)
{
    for (int i = 0; i < d->nprops; i++)
        if (d->keys[i] == index) return &d->values[i];
    if (d->nprops == 96) return &d->values[95];
    d->keys[d->nprops] = index;
    d->values[d->nprops] = 0;
    return &d->values[d->nprops++];
}

static void set(Device *d, int index, int value) { *prop(d, index) = value; }

static void add_stat(Device *d, const char *name, int upos)
{
    d->stat_names[d->nstats] = strdup(name);
    d->stat_upos[d->nstats++] = upos;
}

static void count(Device *d, const char *name)
{
    for (int i = 0; i < d->nstats; i++)
        if (!strcmp(d->stat_names[i], name)) d->stat_values[i]++;
}

/* Applies fn to each statistic that the comma-separated list names ("" all, "U_" the UPOS ones,
   "M_" the manufacturer's); an unknown name fails. A "name=value" item passes its value on. */
static int each_stat(Device *d, const wchar *list, int *rcex, void (*fn)(Device *, int, const char *, char *), char *out)
{
    char *names = narrow(list), *save = NULL;
    int rc = ok(d, rcex);
    if (!names[0] || names[0] == '=') {
        for (int i = 0; i < d->nstats; i++) fn(d, i, names[0] ? names + 1 : "0", out);
    }
    for (char *item = strtok_r(names, ",", &save); item; item = strtok_r(NULL, ",", &save)) {
        char *value = strchr(item, '=');
        if (value) *value++ = 0;
        int found = 0;
        for (int i = 0; i < d->nstats; i++) {
            int upos = !strcmp(item, "U_") && d->stat_upos[i], maker = !strcmp(item, "M_") && !d->stat_upos[i];
            if (upos || maker || !strcmp(item, d->stat_names[i])) { fn(d, i, value ? value : "0", out); found = 1; }
        }
        if (!found && item[0]) { rc = fail(d, rcex, E_EXTENDED, ESTATS_ERROR, "Unknown statistic %s", item); break; }
    }
    free(names);
    return rc;
}

static void stat_read(Device *d, int i, const char *value, char *out)
{
    char item[128];
    snprintf(item, sizeof item, "%s%s=%d", out[0] ? "," : "", d->stat_names[i], d->stat_values[i]);
    strncat(out, item, 4095 - strlen(out));
}

static void stat_write(Device *d, int i, const char *value, char *out) { d->stat_values[i] = atoi(value); }

/* ---------------------------------------------------------------- events */

static void deliver(Device *d, Event *e)
{
    if (e->kind == EV_STATUS && d->on_status) ((StatusCallback)d->on_status)(e->a, d);
    if (e->kind == EV_DATA && d->on_data) ((StatusCallback)d->on_data)(e->a, d);
    if (e->kind == EV_OUTPUT && d->on_output) ((StatusCallback)d->on_output)(e->a, d);
    if (e->kind == EV_DIRECTIO && d->on_directio) ((DirectIOCallback)d->on_directio)(e->a, &e->b, &e->text, d);
    int response = 12;
    if (e->kind == EV_ERROR && d->on_error) ((ErrorCallback)d->on_error)(e->a, e->b, e->c, &response, d);
    free(e->text);
}

/* Events wait while FreezeEvents is set, and come in order once it is cleared. */
static void post(Device *d, int kind, int a, int b, int c, const wchar *text)
{
    Event e = { kind, a, b, c, NULL };
    if (text) {
        size_t n = 0;
        while (text[n]) n++;
        e.text = malloc((n + 1) * sizeof(wchar));
        memcpy(e.text, text, (n + 1) * sizeof(wchar));
    }
    if (d->frozen && d->queued < 64) d->queue[d->queued++] = e;
    else deliver(d, &e);
}

static void status(Device *d, int value) { post(d, EV_STATUS, value, 0, 0, NULL); }

/* ---------------------------------------------------------------- journal medium */

typedef struct { char **lines; int count; } Journal;

static void journal_path(Device *d, char *out) { snprintf(out, 1100, "%s/journal.txt", d->folder); }

static int journal_read(Device *d, Journal *j)
{
    char path[1100], line[1024];
    journal_path(d, path);
    j->lines = NULL;
    j->count = 0;
    FILE *f = fopen(path, "r");
    if (!f) return 0;
    while (fgets(line, sizeof line, f)) {
        line[strcspn(line, "\r\n")] = 0;
        j->lines = realloc(j->lines, (j->count + 1) * sizeof(char *));
        j->lines[j->count++] = strdup(line);
    }
    fclose(f);
    return 1;
}

static void journal_free(Journal *j)
{
    for (int i = 0; i < j->count; i++) free(j->lines[i]);
    free(j->lines);
    j->lines = NULL;
    j->count = 0;
}

static void journal_append(Device *d, const char *text)
{
    char path[1100];
    journal_path(d, path);
    if (access(path, F_OK)) return;
    FILE *f = fopen(path, "a");
    if (f) { fprintf(f, "%s\n", text); fclose(f); }
}

static int initialized(Journal *j) { return j->count > 0 && !strncmp(j->lines[0], "#I ", 3); }

/* Marker lines: "#S session date", "#E session date", "#D session document date" and
   "#M name date"; the names that callers see are SESSION_BEGIN:s, SESSION_END:s, DOCUMENT:s:d,
   a user marker's own name, HEAD and TAIL. */
static int marker_of(const char *line, char *name, char *date)
{
    int s, n;
    char text[256] = "";
    date[0] = 0;
    if (sscanf(line, "#S %d %15s", &s, date) == 2) { sprintf(name, "SESSION_BEGIN:%d", s); return 1; }
    if (sscanf(line, "#E %d %15s", &s, date) == 2) { sprintf(name, "SESSION_END:%d", s); return 2; }
    if (sscanf(line, "#D %d %d %15s", &s, &n, date) == 3) { sprintf(name, "DOCUMENT:%d:%d", s, n); return 3; }
    if (sscanf(line, "#M %255s %15s", text, date) == 2) { strcpy(name, text); return 6; }
    return 0;
}

/* Line index where a marker stands: HEAD is the start, TAIL the end; -1 when absent. */
static int marker_line(Journal *j, const char *marker, char *date)
{
    char name[300], when[16];
    if (!strcmp(marker, "HEAD")) { strcpy(date, "00000000000000"); return 0; }
    if (!strcmp(marker, "TAIL")) { now(date, "%Y%m%d%H%M%S"); return j->count; }
    for (int i = 0; i < j->count; i++)
        if (marker_of(j->lines[i], name, when) && !strcmp(name, marker)) { strcpy(date, when); return i; }
    return -1;
}

static int journal_range(Device *d, const char *from, const char *to, int *rcex, Journal *j, int *first, int *last)
{
    char date[32];
    if (!journal_read(d, j) || !initialized(j)) return fail(d, rcex, E_EXTENDED, EEJ_UNINITIALIZED, "The medium is not initialized");
    *first = marker_line(j, from, date);
    *last = marker_line(j, to, date);
    if (*first < 0 || *last < 0 || *first > *last) {
        journal_free(j);
        return fail(d, rcex, E_ILLEGAL, 0, "No content from marker %s to marker %s", from, to);
    }
    return ok(d, rcex);
}

static int print_content(Device *d, const char *from, const char *to, int *rcex)
{
    Journal j;
    int first, last, rc = journal_range(d, from, to, rcex, &j, &first, &last);
    if (rc) return rc;
    for (int i = first; i < last; i++)
        if (j.lines[i][0] != '#') show(d, "%s", j.lines[i]);
    journal_free(&j);
    count(d, "PrintContentCount");
    return 0;
}

static int query_content(Device *d, const char *file, const char *from, const char *to, int *rcex)
{
    Journal j;
    int first, last, rc = journal_range(d, from, to, rcex, &j, &first, &last);
    if (rc) return rc;
    FILE *f = fopen(file, "w");
    if (!f) { journal_free(&j); return fail(d, rcex, E_FAILURE, 0, "Cannot write %s", file); }
    for (int i = first; i < last; i++)
        if (j.lines[i][0] != '#') fprintf(f, "%s\n", j.lines[i]);
    fclose(f);
    journal_free(&j);
    return 0;
}

/* In AsyncMode a content job runs on its own thread after a short delay, in which it can be
   suspended, resumed or cancelled; it ends with an OutputCompleteEvent (printing), a DataEvent
   (query) or an ErrorEvent. */
static void *content_job(void *arg)
{
    Device *d = arg;
    int rcex;
    for (int i = 0; i < 20 || *prop(d, 26006); i++) {
        if (d->job_cancel) break;
        usleep(10000);
    }
    if (!d->job_cancel) {
        int rc = d->job_print ? print_content(d, d->job_from, d->job_to, &rcex)
                              : query_content(d, d->job_file, d->job_from, d->job_to, &rcex);
        if (rc) post(d, EV_ERROR, rc, rcex, d->job_print ? 1 : 2, NULL);
        else if (d->job_print) post(d, EV_OUTPUT, d->output_id, 0, 0, NULL);
        else post(d, EV_DATA, 0, 0, 0, NULL);
    }
    d->job_running = 0;
    set(d, 9, 2);
    return NULL;
}

static int content(Device *d, int print, const wchar *file, const wchar *from, const wchar *to, int *rcex)
{
    char *f = narrow(from), *t = narrow(to), *name = narrow(file);
    int rc;
    if (!d->enabled) rc = fail(d, rcex, E_DISABLED, 0, "The device is not enabled");
    else if (d->job_running) rc = fail(d, rcex, 113, 0, "A content job is running");
    else if (*prop(d, 26001)) {
        if (d->job) pthread_join(d->job, NULL);
        snprintf(d->job_from, 256, "%s", f);
        snprintf(d->job_to, 256, "%s", t);
        snprintf(d->job_file, 1024, "%s", name);
        d->job_print = print;
        d->job_cancel = 0;
        d->job_running = 1;
        set(d, 5, ++d->output_id);
        set(d, 9, 3);
        pthread_create(&d->job, NULL, content_job, d);
        rc = ok(d, rcex);
    } else rc = print ? print_content(d, f, t, rcex) : query_content(d, name, f, t, rcex);
    free(f);
    free(t);
    free(name);
    return rc;
}

/* ---------------------------------------------------------------- line display */

static Window *window(Device *d) { return &d->win[d->current]; }

static void render(Device *d)
{
    int rows = d->win[0].h, cols = d->win[0].w;
    char *screen = malloc(rows * cols);
    memcpy(screen, d->win[0].text, rows * cols);
    for (int k = 1; k < 5; k++) {
        Window *w = &d->win[k];
        if (!w->used) continue;
        for (int r = 0; r < w->vh; r++)
            for (int c = 0; c < w->vw; c++) screen[(w->vr + r) * cols + w->vc + c] = w->text[r * w->w + c];
    }
    for (int r = 0; r < rows; r++) show(d, "|%.*s|", cols, screen + r * cols);
    free(screen);
}

static void make_window(Window *w, int vr, int vc, int vh, int vw, int h, int ww)
{
    *w = (Window){ vr, vc, vh, vw, h, ww, 0, 0, 1, malloc(h * ww) };
    memset(w->text, ' ', h * ww);
}

static int write_text(Device *d, const wchar *data, int attribute, int *rcex)
{
    if (!d->enabled) return fail(d, rcex, E_DISABLED, 0, "The device is not enabled");
    Window *w = window(d);
    char *text = narrow(data);
    for (char *p = text; *p; p++) {
        if (w->row >= w->h) break;
        w->text[w->row * w->w + w->col] = *p;
        if (++w->col == w->w) { w->col = 0; w->row++; }
    }
    if (w->row >= w->h) { w->row = w->h - 1; w->col = w->w - 1; }
    if (attribute) show(d, "attribute %d: %s", attribute, text);
    free(text);
    count(d, "DisplayTextCount");
    render(d);
    return ok(d, rcex);
}

static int move_cursor(Device *d, int row, int column, int *rcex)
{
    Window *w = window(d);
    if (row < 0 || row >= w->h || column < 0 || column >= w->w)
        return fail(d, rcex, E_ILLEGAL, 0, "Cursor %d,%d is outside the window", row, column);
    w->row = row;
    w->col = column;
    return ok(d, rcex);
}

/* ---------------------------------------------------------------- open, common calls */

static void defaults(Device *d)
{
    static const int common[][2] = { { 9, 2 }, { 14, 2001 }, { 501, 1 }, { 502, 1 }, { 503, 1 }, { 504, 1 }, { 505, 1 } };
    static const int drawer[][2] = { { 1501, 1 }, { 1502, 0 } };
    static const int journal[][2] = { { 26003, 1 }, { 26004, 1 }, { 26005, 1 }, { 26501, 1 }, { 26502, 1 }, { 26503, 1 },
        { 26504, 1 }, { 26505, 1 }, { 26506, 1 }, { 26507, 1 }, { 26508, 1 }, { 26509, 1 }, { 26510, 1 }, { 26511, 1 },
        { 26512, 1 }, { 26513, 1 }, { 26514, 1 } };
    static const int display[][2] = { { 5007, 100 }, { 5008, 20 }, { 5009, 8 }, { 5010, 2 }, { 5011, 4 }, { 5001, 997 },
        { 5020, 8 }, { 5021, 5 }, { 5023, 100 }, { 5024, 16 }, { 5501, 1 }, { 5502, 1 }, { 5503, 997 }, { 5504, 1 },
        { 5505, 1 }, { 5506, 1 }, { 5507, 1 }, { 5508, 1 }, { 5509, 3 }, { 5510, 1 }, { 5511, 1 }, { 5512, 1 }, { 5513, 1 },
        { 5514, 1 }, { 5515, 0 } };
    for (size_t i = 0; i < sizeof common / sizeof *common; i++) set(d, common[i][0], common[i][1]);
    add_stat(d, "HoursPoweredCount", 1);
    add_stat(d, "CommunicationErrorCount", 1);
    add_stat(d, "ClaimCount", 0);
    if (d->cls == CD) {
        for (size_t i = 0; i < sizeof drawer / sizeof *drawer; i++) set(d, drawer[i][0], drawer[i][1]);
        add_stat(d, "DrawerGoodOpenCount", 1);
    } else if (d->cls == EJ) {
        for (size_t i = 0; i < sizeof journal / sizeof *journal; i++) set(d, journal[i][0], journal[i][1]);
        add_stat(d, "PrintContentCount", 1);
    } else if (d->cls == LD) {
        for (size_t i = 0; i < sizeof display / sizeof *display; i++) set(d, display[i][0], display[i][1]);
        make_window(&d->win[0], 0, 0, 2, 20, 2, 20);
        add_stat(d, "DisplayTextCount", 1);
    } else {
        Journal j;
        char name[300], date[16];
        d->state = PS_MONITOR;
        set(d, 16020, PS_MONITOR);
        const char *rt = getenv("FISCALPRINTER_RT_MODEL");
        d->rt = rt && !strcmp(rt, "1");
        if (journal_read(d, &j)) {
            for (int i = 0; i < j.count; i++) {
                int kind = marker_of(j.lines[i], name, date);
                if (kind == 2) { d->zreports++; d->receipts = 0; }
                if (kind == 3) d->receipts++;
            }
            journal_free(&j);
        }
        add_stat(d, "FiscalReceiptCount", 1);
    }
    strcpy(d->firmware, "112.30.1");
}

EXPORT void *OpenServiceDLL(const wchar *deviceClass, const wchar *deviceName, const wchar *installPath, int *rcex)
{
    static const char *classes[] = { "CashDrawer", "ElectronicJournal", "LineDisplay", "FiscalPrinter" };
    char *cls = narrow(deviceClass), *name = narrow(deviceName), *path = narrow(installPath);
    Device *d = NULL;
    *rcex = 0;
    for (int i = 0; i < 4; i++) {
        if (strcmp(cls, classes[i])) continue;
        d = calloc(1, sizeof *d);
        d->cls = i;
        snprintf(d->name, sizeof d->name, "%s", name);
        snprintf(d->folder, sizeof d->folder, "%s", path[0] ? path : ".");
        defaults(d);
        show(d, "opened");
    }
    free(cls);
    free(name);
    free(path);
    return d;
}

EXPORT void RegisterStatusUpdateEventCallback(void *fn, Device *d) { d->on_status = fn; }
EXPORT void RegisterDirectIOEventCallback(void *fn, Device *d) { d->on_directio = fn; }
EXPORT void RegisterDataEventCallback(void *fn, Device *d) { d->on_data = fn; }
EXPORT void RegisterErrorEventCallback(void *fn, Device *d) { d->on_error = fn; }
EXPORT void RegisterOutputCompleteEventCallback(void *fn, Device *d) { d->on_output = fn; }

EXPORT int GetErrorMessageLen(Device *d) { return (int)strlen(d->message); }

EXPORT int GetErrorMessage(wchar *out, Device *d)
{
    wchar *w = widen(d->message);
    size_t n = strlen(d->message);
    memcpy(out, w, (n + 1) * sizeof(wchar));
    free(w);
    return 0;
}

EXPORT void DeleteBSTRBuffer(wchar **buffer, Device *d)
{
    free(*buffer);
    *buffer = NULL;
}

EXPORT int Claim(int timeout, int *rcex, Device *d)
{
    if (!d->claimed) count(d, "ClaimCount");
    d->claimed = 1;
    set(d, 1, 1);
    return ok(d, rcex);
}

EXPORT int ClaimDLL(int timeout, int *rcex, Device *d) { return Claim(timeout, rcex, d); }

EXPORT int Release(int *rcex, Device *d)
{
    if (!d->claimed) return fail(d, rcex, E_ILLEGAL, 0, "The device is not claimed");
    d->claimed = d->enabled = 0;
    set(d, 1, 0);
    set(d, 3, 0);
    return ok(d, rcex);
}

EXPORT int Close(int *rcex, Device *d)
{
    if (d->job_running) d->job_cancel = 1;
    if (d->job) pthread_join(d->job, NULL);
    d->job = 0;
    show(d, "closed");
    for (int i = 0; i < 5; i++) free(d->win[i].text);
    for (int i = 0; i < d->nstats; i++) free(d->stat_names[i]);
    *rcex = 0;
    free(d);
    return 0;
}

EXPORT void GetPropertyNumber(int index, int *value, Device *d)
{
    if (d->cls == LD && index == 5004) *value = window(d)->col;
    else if (d->cls == LD && index == 5005) *value = window(d)->row;
    else if (d->cls == LD && index == 5002) *value = window(d)->w;
    else if (d->cls == LD && index == 5016) *value = window(d)->h;
    else if (d->cls == LD && index == 5003) *value = d->current;
    else if (d->cls == CD && index == 1001) *value = d->drawer_open;
    else if (d->cls == FP && index == 16020) *value = d->state;
    else *value = *prop(d, index);
}

EXPORT void GetPropertyString(int index, wchar **out, Device *d)
{
    static const char *descriptions[] = { "Cash drawer stand-in", "Electronic journal stand-in", "Line display stand-in",
                                          "Fiscal printer stand-in" };
    char text[1100] = "";
    if (index == 1000001) strcpy(text, d->health);
    else if (index == 1000002) strcpy(text, descriptions[d->cls]);
    else if (index == 1000003) strcpy(text, d->name);
    else if (index == 1000004) strcpy(text, "MIVOLIX FiscalDriver device stand-in");
    else if (index == 1005001) strcpy(text, "997,998");
    else if (index == 1005002) strcpy(text, "E000-E0FF");
    else if (index == 1005003) strcpy(text, "2x20");
    else if (index == 1026001) {
        Journal j;
        if (journal_read(d, &j) && initialized(&j)) snprintf(text, sizeof text, "%s", j.lines[0] + 3);
        journal_free(&j);
    }
    give(out, text);
}

EXPORT int SetPropertyNumber(int index, int value, int *rcex, Device *d)
{
    if (index == 3) {
        if (!d->claimed) return fail(d, rcex, E_NOTCLAIMED, 0, "The device is not claimed");
        int was = d->enabled;
        d->enabled = value != 0;
        set(d, 3, d->enabled);
        if (d->enabled && !was) {
            if (*prop(d, 13)) status(d, 2001);
            if (d->cls == EJ && *prop(d, 26003)) status(d, 4);
            if (d->cls == FP) status(d, 26);
        }
        return ok(d, rcex);
    }
    if (index == 4) {
        d->frozen = value != 0;
        set(d, 4, d->frozen);
        for (int i = 0; !d->frozen && i < d->queued; i++) deliver(d, &d->queue[i]);
        if (!d->frozen) d->queued = 0;
        return ok(d, rcex);
    }
    if (d->cls == LD) {
        if (index == 5004) return move_cursor(d, window(d)->row, value, rcex);
        if (index == 5005) return move_cursor(d, value, window(d)->col, rcex);
        if (index == 5003) {
            if (value < 0 || value > 4 || !d->win[value].used) return fail(d, rcex, E_ILLEGAL, 0, "No window %d", value);
            d->current = value;
            return ok(d, rcex);
        }
        if (index == 5007 && (value < 0 || value > 100)) return fail(d, rcex, E_ILLEGAL, 0, "Brightness %d is out of range", value);
    }
    set(d, index, value);
    return ok(d, rcex);
}

EXPORT int CheckHealth(int level, int *rcex, Device *d)
{
    static const char *levels[] = { "", "Internal", "External", "Interactive" };
    if (!d->enabled) return fail(d, rcex, E_DISABLED, 0, "The device is not enabled");
    snprintf(d->health, sizeof d->health, "%s HCheck: Successful", levels[level >= 1 && level <= 3 ? level : 1]);
    show(d, "%s", d->health);
    return ok(d, rcex);
}

static int fiscal_directio(int *data, int type, wchar **object, int *rcex, Device *d);

EXPORT int DirectIO(int command, int *data, int type, wchar **object, int length, int *rcex, Device *d)
{
    if (d->cls == FP) return fiscal_directio(data, type, object, rcex, d);
    wchar *text = type == 2 && *object ? *object : NULL;
    char *shown = narrow(text);
    show(d, "DirectIO %d %d %s", command, *data, shown);
    free(shown);
    post(d, EV_DIRECTIO, command, *data, 0, text);
    return ok(d, rcex);
}

EXPORT int RetrieveStatistics(const wchar *names, wchar **out, int *rcex, Device *d)
{
    char text[4096] = "";
    int rc = each_stat(d, names, rcex, stat_read, text);
    if (!rc) give(out, text);
    return rc;
}

EXPORT int ResetStatistics(const wchar *names, int *rcex, Device *d) { return each_stat(d, names, rcex, stat_write, NULL); }
EXPORT int UpdateStatistics(const wchar *names, int *rcex, Device *d) { return each_stat(d, names, rcex, stat_write, NULL); }

/* A firmware file holds its version on the first line, such as 112.30.2. */
static int firmware_version(Device *d, const wchar *file, int *rcex, char *version)
{
    char *name = narrow(file);
    FILE *f = fopen(name, "r");
    free(name);
    if (!f) return fail(d, rcex, E_NOEXIST, 0, "No firmware file");
    if (!fgets(version, 64, f)) version[0] = 0;
    fclose(f);
    version[strcspn(version, "\r\n")] = 0;
    if (!version[0]) return fail(d, rcex, E_EXTENDED, 281, "Bad firmware file");
    return ok(d, rcex);
}

EXPORT int CompareFirmwareVersion(const wchar *file, int *result, int *rcex, Device *d)
{
    char version[64];
    int a[3] = { 0 }, b[3] = { 0 }, rc = firmware_version(d, file, rcex, version);
    if (rc) return rc;
    if (sscanf(version, "%d.%d.%d", &a[0], &a[1], &a[2]) != 3) { *result = 4; return 0; }
    sscanf(d->firmware, "%d.%d.%d", &b[0], &b[1], &b[2]);
    *result = 2;
    for (int i = 0; i < 3 && *result == 2; i++)
        if (a[i] != b[i]) *result = a[i] > b[i] ? 3 : 1;
    return 0;
}

EXPORT int UpdateFirmware(const wchar *file, int *rcex, Device *d)
{
    char version[64];
    int rc = firmware_version(d, file, rcex, version);
    if (rc) return rc;
    status(d, 2100);
    snprintf(d->firmware, sizeof d->firmware, "%s", version);
    show(d, "firmware %s", version);
    status(d, 2200);
    return 0;
}

/* ---------------------------------------------------------------- cash drawer */

EXPORT int OpenDrawer(int *rcex, Device *d)
{
    if (!d->enabled) return fail(d, rcex, E_DISABLED, 0, "The device is not enabled");
    d->drawer_open = 1;
    count(d, "DrawerGoodOpenCount");
    show(d, "drawer opened");
    status(d, 1);
    return ok(d, rcex);
}

EXPORT int WaitForDrawerClose(int timeout, int frequency, int duration, int delay, int *rcex, Device *d)
{
    if (!d->enabled) return fail(d, rcex, E_DISABLED, 0, "The device is not enabled");
    if (d->drawer_open) {
        show(d, "beep %d Hz until the drawer is closed", frequency);
        d->drawer_open = 0;
        show(d, "drawer closed");
        status(d, 0);
    }
    return ok(d, rcex);
}

/* ---------------------------------------------------------------- electronic journal */

static int journal_ready(Device *d, int *rcex, Journal *j)
{
    if (!d->enabled) return fail(d, rcex, E_DISABLED, 0, "The device is not enabled");
    if (!journal_read(d, j) || !initialized(j)) {
        journal_free(j);
        return fail(d, rcex, E_EXTENDED, EEJ_UNINITIALIZED, "The medium is not initialized");
    }
    return ok(d, rcex);
}

EXPORT int AddMarker(const wchar *marker, int *rcex, Device *d)
{
    Journal j;
    char *name = narrow(marker), date[32], line[400];
    int rc = journal_ready(d, rcex, &j);
    if (!rc && (!name[0] || strchr(name, ' ') || marker_line(&j, name, date) >= 0))
        rc = fail(d, rcex, E_EXTENDED, EEJ_EXISTING, "Marker %s exists or is not a name", name);
    if (!rc) {
        now(date, "%Y%m%d%H%M%S");
        snprintf(line, sizeof line, "#M %s %s", name, date);
        journal_append(d, line);
    }
    if (d->enabled) journal_free(&j);
    free(name);
    return rc;
}

static int give_marker(Device *d, wchar **out, int *rcex, const char *name)
{
    if (!name) return fail(d, rcex, E_NOEXIST, 0, "No such marker");
    give(out, name);
    return ok(d, rcex);
}

EXPORT int RetrieveCurrentMarker(int type, wchar **out, int *rcex, Device *d)
{
    Journal j;
    char name[300], date[16], found[300] = "";
    int rc = journal_ready(d, rcex, &j);
    if (rc) return rc;
    for (int i = 0; i < j.count; i++)
        if (marker_of(j.lines[i], name, date) == type) strcpy(found, name);
    if (type == 4) strcpy(found, "HEAD");
    if (type == 5) strcpy(found, "TAIL");
    journal_free(&j);
    return give_marker(d, out, rcex, found[0] ? found : NULL);
}

EXPORT int RetrieveMarker(int type, int session, int document, wchar **out, int *rcex, Device *d)
{
    Journal j;
    char name[300], want[300] = "", date[32];
    int rc = journal_ready(d, rcex, &j);
    if (rc) return rc;
    if (type == 1) sprintf(want, "SESSION_BEGIN:%d", session);
    if (type == 2) sprintf(want, "SESSION_END:%d", session);
    if (type == 3) sprintf(want, "DOCUMENT:%d:%d", session, document);
    if (type == 4) strcpy(want, "HEAD");
    if (type == 5) strcpy(want, "TAIL");
    strcpy(name, want);
    rc = want[0] && marker_line(&j, want, date) >= 0;
    journal_free(&j);
    return give_marker(d, out, rcex, rc ? name : NULL);
}

/* The markerNumber-th marker of the type (the first when empty) dated at or after dateTime. */
EXPORT int RetrieveMarkerByDateTime(int type, const wchar *dateTime, const wchar *markerNumber, wchar **out, int *rcex, Device *d)
{
    Journal j;
    char *when = narrow(dateTime), *number = narrow(markerNumber), name[300], date[16], found[300] = "";
    int rc = journal_ready(d, rcex, &j), wanted = number[0] ? atoi(number) : 1;
    for (int i = 0; !rc && i < j.count && !found[0]; i++)
        if (marker_of(j.lines[i], name, date) == type && strncmp(date, when, strlen(when)) >= 0 && --wanted == 0)
            strcpy(found, name);
    if (!rc) journal_free(&j);
    free(when);
    free(number);
    return rc ? rc : give_marker(d, out, rcex, found[0] ? found : NULL);
}

EXPORT int RetrieveMarkersDateTime(const wchar *marker, wchar **out, int *rcex, Device *d)
{
    Journal j;
    char *name = narrow(marker), date[32];
    int rc = journal_ready(d, rcex, &j);
    if (!rc) {
        rc = marker_line(&j, name, date) < 0 ? fail(d, rcex, E_NOEXIST, 0, "No marker %s", name) : 0;
        if (!rc) give(out, date);
        journal_free(&j);
    }
    free(name);
    return rc;
}

EXPORT int PrintContent(const wchar *from, const wchar *to, int *rcex, Device *d) { return content(d, 1, NULL, from, to, rcex); }

EXPORT int QueryContent(const wchar *file, const wchar *from, const wchar *to, int *rcex, Device *d)
{
    return content(d, 0, file, from, to, rcex);
}

EXPORT int PrintContentFile(const wchar *file, int *rcex, Device *d)
{
    char *name = narrow(file), line[1024];
    if (!d->enabled) { free(name); return fail(d, rcex, E_DISABLED, 0, "The device is not enabled"); }
    FILE *f = fopen(name, "r");
    free(name);
    if (!f) return fail(d, rcex, E_NOEXIST, 0, "No such file");
    while (fgets(line, sizeof line, f)) {
        line[strcspn(line, "\r\n")] = 0;
        show(d, "%s", line);
    }
    fclose(f);
    return ok(d, rcex);
}

static int job_control(Device *d, int *rcex, int suspend, int cancel)
{
    if (!d->job_running) return fail(d, rcex, E_ILLEGAL, 0, "No content job is running");
    if (cancel) d->job_cancel = 1;
    else if (suspend && !*prop(d, 26006)) { set(d, 26006, 1); status(d, 5); }
    else set(d, 26006, suspend);
    return ok(d, rcex);
}

EXPORT int SuspendPrintContent(int *rcex, Device *d) { return job_control(d, rcex, 1, 0); }
EXPORT int SuspendQueryContent(int *rcex, Device *d) { return job_control(d, rcex, 1, 0); }
EXPORT int ResumePrintContent(int *rcex, Device *d) { return job_control(d, rcex, 0, 0); }
EXPORT int ResumeQueryContent(int *rcex, Device *d) { return job_control(d, rcex, 0, 0); }
EXPORT int CancelPrintContent(int *rcex, Device *d) { return job_control(d, rcex, 0, 1); }
EXPORT int CancelQueryContent(int *rcex, Device *d) { return job_control(d, rcex, 0, 1); }
EXPORT int ClearInput(int *rcex, Device *d) { return ok(d, rcex); }
EXPORT int ClearOutput(int *rcex, Device *d) { return ok(d, rcex); }

EXPORT int InitializeMedium(const wchar *id, int *rcex, Device *d)
{
    Journal j;
    char path[1100], *name = narrow(id);
    int rc = ok(d, rcex);
    if (!d->enabled) rc = fail(d, rcex, E_DISABLED, 0, "The device is not enabled");
    else if (journal_read(d, &j) && initialized(&j)) rc = fail(d, rcex, E_ILLEGAL, 0, "The medium is initialized; erase it first");
    else {
        journal_path(d, path);
        FILE *f = fopen(path, "w");
        if (f) { fprintf(f, "#I %s\n", name); fclose(f); }
        else rc = fail(d, rcex, E_FAILURE, 0, "Cannot write the medium");
    }
    if (d->enabled) journal_free(&j);
    free(name);
    return rc;
}

EXPORT int EraseMedium(int *rcex, Device *d)
{
    char path[1100];
    if (!d->enabled) return fail(d, rcex, E_DISABLED, 0, "The device is not enabled");
    journal_path(d, path);
    FILE *f = fopen(path, "w");
    if (!f) return fail(d, rcex, E_FAILURE, 0, "Cannot erase the medium");
    fclose(f);
    return ok(d, rcex);
}

EXPORT int64_t GetMediumSize(int *rcex, Device *d)
{
    *rcex = 0;
    return 1048576;
}

EXPORT int64_t GetMediumFreeSpace(int *rcex, Device *d)
{
    char path[1100];
    journal_path(d, path);
    FILE *f = fopen(path, "r");
    long used = 0;
    if (f) { fseek(f, 0, SEEK_END); used = ftell(f); fclose(f); }
    *rcex = 0;
    return 1048576 - used;
}

/* ---------------------------------------------------------------- line display */

EXPORT int DisplayText(const wchar *data, int attribute, int *rcex, Device *d) { return write_text(d, data, attribute, rcex); }

EXPORT int DisplayTextAt(int row, int column, const wchar *data, int attribute, int *rcex, Device *d)
{
    int rc = move_cursor(d, row, column, rcex);
    return rc ? rc : write_text(d, data, attribute, rcex);
}

EXPORT int ClearText(int *rcex, Device *d)
{
    if (!d->enabled) return fail(d, rcex, E_DISABLED, 0, "The device is not enabled");
    Window *w = window(d);
    memset(w->text, ' ', w->h * w->w);
    w->row = w->col = 0;
    render(d);
    return ok(d, rcex);
}

EXPORT int ScrollText(int direction, int units, int *rcex, Device *d)
{
    if (!d->enabled) return fail(d, rcex, E_DISABLED, 0, "The device is not enabled");
    if (units < 1 || direction < 1 || direction > 4) return fail(d, rcex, E_ILLEGAL, 0, "Bad scroll");
    Window *w = window(d);
    char *old = malloc(w->h * w->w);
    memcpy(old, w->text, w->h * w->w);
    int dr = direction == 1 ? units : direction == 2 ? -units : 0, dc = direction == 3 ? units : direction == 4 ? -units : 0;
    for (int r = 0; r < w->h; r++)
        for (int c = 0; c < w->w; c++) {
            int sr = r + dr, sc = c + dc;
            w->text[r * w->w + c] = sr >= 0 && sr < w->h && sc >= 0 && sc < w->w ? old[sr * w->w + sc] : ' ';
        }
    free(old);
    render(d);
    return ok(d, rcex);
}

EXPORT int SetDescriptor(int descriptor, int attribute, int *rcex, Device *d)
{
    if (!d->enabled) return fail(d, rcex, E_DISABLED, 0, "The device is not enabled");
    if (descriptor < 0 || descriptor >= 8) return fail(d, rcex, E_ILLEGAL, 0, "No descriptor %d", descriptor);
    show(d, "descriptor %d: %s", descriptor, attribute == 2 ? "blink" : attribute ? "on" : "off");
    return ok(d, rcex);
}

EXPORT int ClearDescriptors(int *rcex, Device *d)
{
    if (!d->enabled) return fail(d, rcex, E_DISABLED, 0, "The device is not enabled");
    show(d, "descriptors off");
    return ok(d, rcex);
}

EXPORT int CreateDisplayWindow(int row, int column, int height, int width, int windowHeight, int windowWidth, int *rcex, Device *d)
{
    if (!d->enabled) return fail(d, rcex, E_DISABLED, 0, "The device is not enabled");
    if (row < 0 || column < 0 || height < 1 || width < 1 || row + height > d->win[0].h || column + width > d->win[0].w
        || windowHeight < height || windowWidth < width)
        return fail(d, rcex, E_ILLEGAL, 0, "Bad window");
    for (int k = 1; k < 5; k++) {
        if (d->win[k].used) continue;
        make_window(&d->win[k], row, column, height, width, windowHeight, windowWidth);
        d->current = k;
        return ok(d, rcex);
    }
    return fail(d, rcex, E_ILLEGAL, 0, "No more windows");
}

EXPORT int DestroyDisplayWindow(int *rcex, Device *d)
{
    if (!d->enabled) return fail(d, rcex, E_DISABLED, 0, "The device is not enabled");
    if (d->current == 0) return fail(d, rcex, E_ILLEGAL, 0, "Window 0 is the device");
    free(window(d)->text);
    *window(d) = (Window){ 0 };
    d->current = 0;
    render(d);
    return ok(d, rcex);
}

EXPORT int RefreshDisplayWindow(int number, int *rcex, Device *d)
{
    if (!d->enabled) return fail(d, rcex, E_DISABLED, 0, "The device is not enabled");
    if (number < 0 || number > 4 || !d->win[number].used) return fail(d, rcex, E_ILLEGAL, 0, "No window %d", number);
    d->current = number;
    render(d);
    return ok(d, rcex);
}

EXPORT int ReadCharacterAtCursor(int *character, int *rcex, Device *d)
{
    if (!d->enabled) return fail(d, rcex, E_DISABLED, 0, "The device is not enabled");
    Window *w = window(d);
    *character = (unsigned char)w->text[w->row * w->w + w->col];
    return ok(d, rcex);
}

EXPORT int DefineGlyph(int code, const wchar *glyph, int *rcex, Device *d)
{
    if (!d->enabled) return fail(d, rcex, E_DISABLED, 0, "The device is not enabled");
    if (code < 0xE000 || code > 0xE0FF) return fail(d, rcex, E_ILLEGAL, 0, "Glyph code %X is outside E000-E0FF", code);
    show(d, "glyph %X defined", code);
    return ok(d, rcex);
}

static int bitmap(Device *d, int number, const wchar *file, int *rcex)
{
    char *name = narrow(file);
    int rc = ok(d, rcex);
    if (!d->enabled) rc = fail(d, rcex, E_DISABLED, 0, "The device is not enabled");
    else if (number < 0 || number > 20) rc = fail(d, rcex, E_ILLEGAL, 0, "No bitmap %d", number);
    else if (name[0] && access(name, R_OK)) rc = fail(d, rcex, E_NOEXIST, 0, "No bitmap file %s", name);
    else if (number) show(d, "bitmap %d: %s", number, name);
    else show(d, "[bitmap %s]", name);
    free(name);
    return rc;
}

EXPORT int DisplayBitmap(const wchar *file, int width, int x, int y, int *rcex, Device *d) { return bitmap(d, 0, file, rcex); }

EXPORT int SetBitmap(int number, const wchar *file, int width, int x, int y, int *rcex, Device *d)
{
    return number ? bitmap(d, number, file, rcex) : fail(d, rcex, E_ILLEGAL, 0, "No bitmap 0");
}

/* ---------------------------------------------------------------- fiscal printer */

static void print_line(Device *d, const char *format, ...)
{
    char line[512];
    va_list args;
    va_start(args, format);
    vsnprintf(line, sizeof line, format, args);
    va_end(args);
    show(d, "%s", line);
    journal_append(d, line);
}

static const char *money(currency amount, char *out)
{
    currency a = amount < 0 ? -amount : amount;
    sprintf(out, "%s%lld.%02lld", amount < 0 ? "-" : "", (long long)(a / 10000), (long long)(a % 10000 / 100));
    return out;
}

static int printer_ready(Device *d, int *rcex)
{
    if (!d->enabled) return fail(d, rcex, E_DISABLED, 0, "The device is not enabled");
    return ok(d, rcex);
}

/* The printer is enabled and its state is one of first..last; else the call is refused. */
static int printer_in(Device *d, int *rcex, int first, int last, const char *call)
{
    int rc = printer_ready(d, rcex);
    if (!rc && (d->state < first || d->state > last))
        rc = fail(d, rcex, E_EXTENDED, EFPTR_WRONG_STATE, "%s is not allowed in printer state %d", call, d->state);
    return rc;
}

EXPORT int ResetPrinter(int *rcex, Device *d)
{
    int rc = printer_ready(d, rcex);
    if (rc) return rc;
    if (d->state != PS_MONITOR) print_line(d, "*** DOCUMENT CANCELLED ***");
    d->state = PS_MONITOR;
    d->refund_pending = 0;
    return 0;
}

EXPORT int BeginFiscalReceipt(int printHeader, int *rcex, Device *d)
{
    char date[32], line[64];
    int rc = printer_in(d, rcex, PS_MONITOR, PS_MONITOR, "BeginFiscalReceipt");
    if (rc) return rc;
    if (d->receipts == 0) {
        now(date, "%Y%m%d%H%M%S");
        snprintf(line, sizeof line, "#S %d %s", d->zreports + 1, date);
        journal_append(d, line);
    }
    d->receipts++;
    now(date, "%Y%m%d%H%M%S");
    snprintf(line, sizeof line, "#D %d %d %s", d->zreports + 1, d->receipts, date);
    journal_append(d, line);
    d->state = PS_RECEIPT;
    d->due = d->paid = 0;
    print_line(d, "%s %04d", d->refund_pending ? "RETURN DOCUMENT" : "FISCAL RECEIPT", d->receipts);
    return 0;
}

/* One line of a receipt: sign is +1 for what adds to the amount due, -1 for what takes from it. */
static int rec_line(Device *d, int *rcex, const char *kind, const wchar *description, currency amount, int sign)
{
    char *text = narrow(description), shown[40];
    int rc = printer_in(d, rcex, PS_RECEIPT, PS_RECEIPT, kind);
    if (!rc) {
        d->due += sign * amount;
        print_line(d, "%-10s %-20s %12s", kind, text, money(sign * amount, shown));
    }
    free(text);
    return rc;
}

EXPORT int PrintRecItem(const wchar *s, currency price, int quantity, int vat, currency unit, const wchar *unitName, int *rcex, Device *d)
{
    return rec_line(d, rcex, "ITEM", s, price, 1);
}

EXPORT int PrintRecItemVoid(const wchar *s, currency price, int quantity, int vat, currency unit, const wchar *unitName, int *rcex, Device *d)
{
    return rec_line(d, rcex, "VOID", s, price, -1);
}

EXPORT int PrintRecItemRefund(const wchar *s, currency amount, int quantity, int vat, currency unit, const wchar *unitName, int *rcex, Device *d)
{
    return rec_line(d, rcex, "REFUND", s, amount, -1);
}

EXPORT int PrintRecItemRefundVoid(const wchar *s, currency amount, int quantity, int vat, currency unit, const wchar *unitName, int *rcex, Device *d)
{
    return rec_line(d, rcex, "REFUNDVOID", s, amount, 1);
}

EXPORT int PrintRecRefund(const wchar *s, currency amount, int vat, int *rcex, Device *d) { return rec_line(d, rcex, "REFUND", s, amount, -1); }
EXPORT int PrintRecRefundVoid(const wchar *s, currency amount, int vat, int *rcex, Device *d) { return rec_line(d, rcex, "REFUNDVOID", s, amount, 1); }

/* Adjustment type 1 is a discount, 2 a surcharge; the void of either undoes it. */
EXPORT int PrintRecItemAdjustment(int type, const wchar *s, currency amount, int vat, int *rcex, Device *d)
{
    return rec_line(d, rcex, type == 1 ? "DISCOUNT" : "SURCHARGE", s, amount, type == 1 ? -1 : 1);
}

EXPORT int PrintRecItemAdjustmentVoid(int type, const wchar *s, currency amount, int vat, int *rcex, Device *d)
{
    return rec_line(d, rcex, "ADJ.VOID", s, amount, type == 1 ? 1 : -1);
}

EXPORT int PrintRecSubtotalAdjustment(int type, const wchar *s, currency amount, int *rcex, Device *d)
{
    return rec_line(d, rcex, type == 1 ? "SUBT.DISC" : "SUBT.SURC", s, amount, type == 1 ? -1 : 1);
}

EXPORT int PrintRecSubtotalAdjustVoid(int type, currency amount, int *rcex, Device *d)
{
    static const wchar none[] = { 0 };
    return rec_line(d, rcex, "SUBT.VOID", none, amount, type == 1 ? 1 : -1);
}

EXPORT int PrintRecSubtotal(currency amount, int *rcex, Device *d)
{
    char shown[40];
    int rc = printer_in(d, rcex, PS_RECEIPT, PS_RECEIPT, "PrintRecSubtotal");
    if (rc) return rc;
    print_line(d, "SUBTOTAL %33s", money(d->due, shown));
    return 0;
}

EXPORT int PrintRecMessage(const wchar *message, int *rcex, Device *d)
{
    int rc = printer_in(d, rcex, PS_RECEIPT, PS_ENDING, "PrintRecMessage");
    if (rc) return rc;
    char *text = narrow(message);
    print_line(d, "%s", text);
    free(text);
    return 0;
}

/* Payments and the not-paid amount count against the amount due; once it is covered the receipt
   is ending and the change is printed. */
static int pay(Device *d, int *rcex, const char *kind, const wchar *description, currency amount)
{
    char *text = narrow(description), shown[40];
    int rc = printer_in(d, rcex, PS_RECEIPT, PS_TOTAL, kind);
    currency due = d->due < 0 ? -d->due : d->due;
    if (!rc) {
        if (d->state == PS_RECEIPT) print_line(d, "TOTAL %36s", money(due, shown));
        d->paid += amount;
        print_line(d, "%-10s %-20s %12s", kind, text, money(amount, shown));
        d->state = d->paid >= due ? PS_ENDING : PS_TOTAL;
        if (d->state == PS_ENDING) print_line(d, "CHANGE %35s", money(d->paid - due, shown));
    }
    free(text);
    return rc;
}

EXPORT int PrintRecTotal(currency total, currency payment, const wchar *description, int *rcex, Device *d)
{
    return pay(d, rcex, "PAYMENT", description, payment);
}

EXPORT int PrintRecNotPaid(const wchar *description, currency amount, int *rcex, Device *d)
{
    int rc = printer_in(d, rcex, PS_TOTAL, PS_TOTAL, "PrintRecNotPaid");
    return rc ? rc : pay(d, rcex, "NOT PAID", description, amount);
}

EXPORT int EndFiscalReceipt(int printHeader, int *rcex, Device *d)
{
    int rc = printer_in(d, rcex, PS_ENDING, PS_ENDING, "EndFiscalReceipt");
    if (rc) return rc;
    Receipt *r = &d->done[d->nreceipts++ % 256];
    *r = (Receipt){ d->receipts, d->zreports + 1, (int)(d->due < 0 ? -d->due : d->due), d->refund_pending, 0, 0, "" };
    now(r->date, "%d%m%Y");
    if (d->refund_pending) d->returns += r->amount;
    d->refund_pending = 0;
    d->state = PS_MONITOR;
    count(d, "FiscalReceiptCount");
    print_line(d, "END OF RECEIPT %04d Z %04d", r->number, r->z);
    return 0;
}

EXPORT int BeginNonFiscal(int *rcex, Device *d)
{
    int rc = printer_in(d, rcex, PS_MONITOR, PS_MONITOR, "BeginNonFiscal");
    if (rc) return rc;
    d->state = PS_NONFISCAL;
    print_line(d, "NON FISCAL DOCUMENT");
    return 0;
}

EXPORT int PrintNormal(int station, const wchar *data, int *rcex, Device *d)
{
    int rc = printer_in(d, rcex, PS_NONFISCAL, PS_NONFISCAL, "PrintNormal");
    if (rc) return rc;
    char *text = narrow(data);
    print_line(d, "%s", text);
    free(text);
    return 0;
}

EXPORT int EndNonFiscal(int *rcex, Device *d)
{
    int rc = printer_in(d, rcex, PS_NONFISCAL, PS_NONFISCAL, "EndNonFiscal");
    if (rc) return rc;
    d->state = PS_MONITOR;
    print_line(d, "END OF NON FISCAL DOCUMENT");
    return 0;
}

/* Data items: 7 the Z reports made, 9 the printer id, 20 the last fiscal receipt's number. */
EXPORT int GetData(int item, int *optional, wchar **out, int *rcex, Device *d)
{
    char text[64];
    int rc = printer_ready(d, rcex);
    if (rc) return rc;
    if (item == 7) sprintf(text, "%04d", d->zreports);
    else if (item == 9) strcpy(text, "99MEX012345");
    else if (item == 20) sprintf(text, "%04d", d->receipts);
    else return fail(d, rcex, E_ILLEGAL, 0, "No data item %d", item);
    give(out, text);
    return 0;
}

EXPORT int GetDate(wchar **out, int *rcex, Device *d)
{
    char text[32];
    int rc = printer_ready(d, rcex);
    if (rc) return rc;
    now(text, "%d%m%Y%H%M");
    give(out, text);
    return 0;
}

static Receipt *find_receipt(Device *d, int number, int z, const char *date)
{
    for (int i = 0; i < d->nreceipts && i < 256; i++)
        if (d->done[i].number == number && d->done[i].z == z && !strcmp(d->done[i].date, date)) return &d->done[i];
    return NULL;
}

/* The fiscal printer's DirectIO commands; data carries the command number and the reply goes back
   in place of the input text. */
static int fiscal_command(Device *d, int command, const char *in, char *out, int *rcex)
{
    char id[16] = "", date[16] = "", text[256] = "", shown[40];
    int number = 0, z = 0;
    if (command == 1138) {
        if (d->rt) snprintf(out, 64, "%.2s1%04d%04d%s%09d", in, d->zreports, d->receipts, "99MEX012345", 0);
        else snprintf(out, 64, "%.2s0", in);
    } else if (command == 9205) {
        /* op, printer id (11), date ddmmyyyy, receipt number (4), Z number (4) */
        Receipt *r = sscanf(in, "%*1c%11c%8c%4d%4d", id, date, &number, &z) == 4 ? find_receipt(d, number, z, date) : NULL;
        int refusable = !r || r->refund || r->voided || (in[0] == '1' && r->returned);
        sprintf(out, "%d", !r ? 1 : refusable ? 2 : 0);
    } else if (command == 1078) {
        /* operator (2), then a line such as 40001REFUND zzzz rrrr ddmmyyyy id */
        char kind[16] = "";
        if (sscanf(in, "%*7c%15s %4d %4d %8s %11s", kind, &z, &number, date, id) < 4) return fail(d, rcex, E_ILLEGAL, 0, "Bad document %s", in);
        Receipt *r = find_receipt(d, number, z, date);
        if (!r) return fail(d, rcex, E_EXTENDED, EFPTR_WRONG_STATE, "No receipt %04d of Z %04d on %s", number, z, date);
        if (!strcmp(kind, "REFUND")) { r->returned = 1; d->refund_pending = 1; }
        else if (!strcmp(kind, "VOID")) {
            r->voided = 1;
            d->voids += r->amount;
            print_line(d, "VOID DOCUMENT %04d-%04d %s %s", z, number, date, money(r->amount, shown));
        } else return fail(d, rcex, E_ILLEGAL, 0, "Bad document %s", in);
        snprintf(out, 64, "%.2s", in);
    } else if (command == 2050) {
        /* 36 daily returns, 37 daily voids, 38 all returns, 39 all voids */
        int kind = atoi(in) / 100;
        if (kind < 36 || kind > 39) return fail(d, rcex, E_ILLEGAL, 0, "Bad totals request %s", in);
        sprintf(out, "%d%012lld", kind, (long long)(kind % 2 ? d->voids : d->returns));
    } else if (command == 1075) {
        snprintf(text, sizeof text, "BARCODE %s", in + (strlen(in) > 2 ? 2 : 0));
        print_line(d, "%s", text);
        snprintf(out, 64, "%.2s", in);
    } else if (command == 1074) {
        snprintf(out, 64, "%.2s%02d%04d%04d", in, d->state, d->receipts, d->zreports);
    } else return fail(d, rcex, E_ILLEGAL, 0, "Unknown command %d", command);
    return ok(d, rcex);
}

static int fiscal_directio(int *data, int type, wchar **object, int *rcex, Device *d)
{
    char *in = narrow(type == 2 ? *object : NULL), out[128];
    int rc = printer_ready(d, rcex);
    if (!rc) rc = fiscal_command(d, *data, in, out, rcex);
    if (!rc) {
        show(d, "DirectIO %d %s -> %s", *data, in, out);
        give(object, out);
    }
    free(in);
    return rc;
}
