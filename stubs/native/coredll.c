/*
 * Stand-in for the Windows CE kernel library coredll.dll of the device; the device manager
 * P/Invokes it as coredll.dll, Coredll.dll and CoreDll.dll. It answers from this machine:
 * the platform type comes from $DEVICE_PLATFORM (default PXA27x), disk and memory figures from
 * statvfs() and sysinfo(), synthetic keys go to the X display through XTest, and the device
 * clock is this machine's clock plus an offset kept in $DEVICE_CLOCK_FILE (default
 * /Windows/clock-offset); this machine's clock is never set. The device's "\" is "/" here.
 * Strings are UTF-8 unless the C# declares CharSet.Unicode (then UTF-16, 2-byte units).
 */
#define _DEFAULT_SOURCE
#include <dlfcn.h>
#include <stdint.h>
#include <stdio.h>
#include <stdlib.h>
#include <string.h>
#include <sys/statvfs.h>
#include <sys/sysinfo.h>
#include <time.h>
#include <unistd.h>
#include <X11/Xlib.h>
#include <X11/keysym.h>
#include <X11/extensions/XTest.h>

#define SPI_GETPLATFORMTYPE 0x0101
#define SPI_GETOEMINFO      0x0102
#define IOCTL_HAL_REBOOT    0x0101003Cu /* CTL_CODE(FILE_DEVICE_HAL, 15, 0, 0) */
#define KEYEVENTF_KEYUP     0x0002
#define FOLDER_CAPACITY     255         /* Shortcut.cs passes new StringBuilder(255) */

typedef struct {
    uint16_t wYear, wMonth, wDayOfWeek, wDay, wHour, wMinute, wSecond, wMilliseconds;
} SYSTEMTIME;

typedef struct {
    uint32_t dwLength, dwMemoryLoad, dwTotalPhys, dwAvailPhys;
    uint32_t dwTotalPageFile, dwAvailPageFile, dwTotalVirtual, dwAvailVirtual;
} MEMORYSTATUS;

/* The device path with every "\" turned into "/"; an empty path is the root. */
static void device_path(const char *in, char *out, size_t size)
{
    size_t i = 0;
    if (in == NULL || in[0] == '\0')
        in = "/";
    for (; in[i] != '\0' && i + 1 < size; i++)
        out[i] = in[i] == '\\' ? '/' : in[i];
    out[i] = '\0';
}

static uint32_t clamp32(unsigned long long v)
{
    return v > 0xFFFFFFFFull ? 0xFFFFFFFFu : (uint32_t)v;
}

/* ---- system parameters ---- */

/* Writes UTF-8 text as UTF-16 into buf of cap units, NUL-terminated, truncated if needed. */
static void utf8_to_utf16(const char *s, uint16_t *buf, uint32_t cap)
{
    const unsigned char *p = (const unsigned char *)s;
    uint32_t n = 0;
    while (*p != '\0') {
        uint32_t cp;
        int extra = *p >= 0xF0 ? 3 : *p >= 0xE0 ? 2 : *p >= 0xC0 ? 1 : 0;
        cp = extra ? *p & (0x3F >> extra) : *p;
        p++;
        for (; extra > 0 && (*p & 0xC0) == 0x80; extra--)
            cp = (cp << 6) | (*p++ & 0x3F);
        if (cp >= 0x10000) {
            if (n + 2 >= cap)
                break;
            cp -= 0x10000;
            buf[n++] = (uint16_t)(0xD800 | (cp >> 10));
            buf[n++] = (uint16_t)(0xDC00 | (cp & 0x3FF));
        } else {
            if (n + 1 >= cap)
                break;
            buf[n++] = (uint16_t)cp;
        }
    }
    buf[n] = 0;
}

/* Globals.cs: CharSet.Unicode, uiParam = capacity of the StringBuilder in chars. */
int SystemParametersInfoW(uint32_t action, uint32_t param, uint16_t *buf, uint32_t winIni)
{
    const char *platform = getenv("DEVICE_PLATFORM");
    (void)winIni;
    if (action != SPI_GETPLATFORMTYPE && action != SPI_GETOEMINFO)
        return 0;
    if (buf == NULL || param == 0)
        return 0;
    if (platform == NULL || platform[0] == '\0')
        platform = "PXA27x";
    utf8_to_utf16(platform, buf, param);
    return 1;
}

/* JVMessageBoxForm.cs (NONCLIENTMETRICS) and HardwareInfo.cs: not supported here. */
int SystemParametersInfo(uint32_t action, uint32_t param, void *buf, uint32_t winIni)
{
    (void)action; (void)param; (void)buf; (void)winIni;
    return 0;
}

/* ---- kernel, devices, serial port ---- */

int KernelIoControl(uint32_t code, void *in, uint32_t inSize, void *out, uint32_t outSize,
                    uint32_t *bytesReturned)
{
    (void)in; (void)inSize; (void)out; (void)outSize;
    if (code != IOCTL_HAL_REBOOT)
        return 0;
    if (bytesReturned != NULL)
        *bytesReturned = 0;
    printf("coredll: the device reboots now\n");
    fflush(stdout);
    return 1;
}

/* There is no COM1 here: INVALID_HANDLE_VALUE. */
int CreateFile(const char *name, uint32_t access, int share, int security, int disposition,
               int flags, int templateFile)
{
    (void)name; (void)access; (void)share; (void)security; (void)disposition;
    (void)flags; (void)templateFile;
    return -1;
}

int GetCommState(int file, void *dcb)
{
    (void)file; (void)dcb;
    return 0;
}

/* Declared with an int handle (DialogDataSerialPort.cs) and an IntPtr (HardwareInfo.cs). */
int CloseHandle(intptr_t handle)
{
    (void)handle;
    return 1;
}

void *ActivateDevice(const char *devKey, int clientInfo)
{
    (void)devKey; (void)clientInfo;
    return NULL;
}

int DeactivateDevice(void *handle)
{
    (void)handle;
    return 0;
}

void SipShowIM(uint32_t flag)
{
    (void)flag;
}

void *GetSystemMenu(void *hwnd, int revert)
{
    (void)hwnd; (void)revert;
    return NULL;
}

int EnableMenuItem(void *menu, uint32_t item, uint32_t enable)
{
    (void)menu; (void)item; (void)enable;
    return 0;
}

/* ---- GDI ---- */

/*
 * FormStartup.cs hands the result to Graphics.FromHdc to measure text. libgdiplus accepts the
 * graphics of a memory bitmap as an HDC there and makes a new Graphics of that bitmap, so one
 * 320x240 bitmap and its graphics serve every call (the Graphics made by FromHdc is disposed
 * by the caller, this one is not: ReleaseDC keeps it).
 */
void *GetDC(void *hwnd)
{
    static void *graphics;
    typedef int (*create_bitmap_fn)(int, int, int, int, void *, void **);
    typedef int (*image_graphics_fn)(void *, void **);
    void *lib, *bitmap = NULL;
    create_bitmap_fn create_bitmap;
    image_graphics_fn image_graphics;
    (void)hwnd;

    if (graphics != NULL)
        return graphics;
    lib = dlopen("libgdiplus.so.0", RTLD_LAZY);
    if (lib == NULL)
        lib = dlopen("libgdiplus.so", RTLD_LAZY);
    if (lib == NULL)
        return NULL;
    create_bitmap = (create_bitmap_fn)dlsym(lib, "GdipCreateBitmapFromScan0");
    image_graphics = (image_graphics_fn)dlsym(lib, "GdipGetImageGraphicsContext");
    if (create_bitmap == NULL || image_graphics == NULL)
        return NULL;
    if (create_bitmap(320, 240, 0, 0x26200A /* PixelFormat32bppARGB */, NULL, &bitmap) != 0)
        return NULL;
    if (image_graphics(bitmap, &graphics) != 0)
        graphics = NULL;
    return graphics;
}

int ReleaseDC(void *hwnd, void *hdc)
{
    (void)hwnd;
    return hdc != NULL;
}

/* ---- shell ---- */

static const char *special_folder(int csidl)
{
    switch (csidl & 0xFF) {
    case 0x00: return "\\Windows\\Desktop";
    case 0x02: return "\\Windows\\Start Menu\\Programs";
    case 0x05: return "\\My Documents";
    case 0x06: return "\\Windows\\Favorites";
    case 0x07: return "\\Windows\\StartUp";
    case 0x0B: return "\\Windows\\Start Menu";
    case 0x10: return "\\Windows\\Desktop";
    case 0x14: return "\\Windows\\Fonts";
    case 0x1A: return "\\Windows\\Application Data";
    case 0x24: return "\\Windows";
    case 0x26: return "\\Program Files";
    default: return NULL;
    }
}

/* Shortcut.cs: no CharSet (UTF-8), the last argument is an int, the buffer holds 255 chars. */
int SHGetSpecialFolderPath(void *hwnd, char *path, int csidl, int create)
{
    const char *folder = special_folder(csidl);
    (void)hwnd; (void)create;
    if (folder == NULL || path == NULL || strlen(folder) >= FOLDER_CAPACITY)
        return 0;
    strcpy(path, folder);
    return 1;
}

/* Length of UTF-8 text in UTF-16 units, as the device counts it. */
static size_t utf16_length(const char *s)
{
    size_t n = 0;
    for (; *s != '\0'; s++) {
        unsigned char c = (unsigned char)*s;
        if ((c & 0xC0) != 0x80)
            n += c >= 0xF0 ? 2 : 1;
    }
    return n;
}

/*
 * Writes the CE shortcut file "<length>#<quoted target>". Shortcut.cs already quotes the
 * target, so quotes are added only to a target that lacks them. Returns 1 (what Shortcut.cs
 * counts as success) or 0.
 */
int SHCreateShortcut(const char *shortcut, const char *target)
{
    char file[4096];
    size_t len;
    int quoted, ok;
    FILE *f;

    if (shortcut == NULL || target == NULL || shortcut[0] == '\0')
        return 0;
    len = strlen(target);
    quoted = len >= 2 && target[0] == '"' && target[len - 1] == '"';
    device_path(shortcut, file, sizeof file);
    f = fopen(file, "w");
    if (f == NULL)
        return 0;
    if (quoted)
        ok = fprintf(f, "%zu#%s", utf16_length(target), target) > 0;
    else
        ok = fprintf(f, "%zu#\"%s\"", utf16_length(target) + 2, target) > 0;
    if (fclose(f) != 0)
        ok = 0;
    return ok;
}

/* ---- storage and memory ---- */

/* Memory.cs declares the three figures as ref long. */
int GetDiskFreeSpaceEx(const char *dir, int64_t *freeToCaller, int64_t *total,
                       int64_t *totalFree)
{
    char path[4096];
    struct statvfs st;
    device_path(dir, path, sizeof path);
    if (statvfs(path, &st) != 0)
        return 0;
    if (freeToCaller != NULL)
        *freeToCaller = (int64_t)st.f_bavail * (int64_t)st.f_frsize;
    if (total != NULL)
        *total = (int64_t)st.f_blocks * (int64_t)st.f_frsize;
    if (totalFree != NULL)
        *totalFree = (int64_t)st.f_bfree * (int64_t)st.f_frsize;
    return 1;
}

void GlobalMemoryStatus(MEMORYSTATUS *ms)
{
    struct sysinfo si;
    unsigned long long unit, total, avail;
    if (ms == NULL)
        return;
    memset(ms, 0, sizeof *ms);
    ms->dwLength = sizeof *ms;
    if (sysinfo(&si) != 0)
        return;
    unit = si.mem_unit ? si.mem_unit : 1;
    total = (unsigned long long)si.totalram * unit;
    avail = (unsigned long long)si.freeram * unit;
    ms->dwMemoryLoad = total ? (uint32_t)((total - avail) * 100 / total) : 0;
    ms->dwTotalPhys = clamp32(total);
    ms->dwAvailPhys = clamp32(avail);
    ms->dwTotalPageFile = clamp32((unsigned long long)si.totalswap * unit);
    ms->dwAvailPageFile = clamp32((unsigned long long)si.freeswap * unit);
    ms->dwTotalVirtual = clamp32(total + (unsigned long long)si.totalswap * unit);
    ms->dwAvailVirtual = clamp32(avail + (unsigned long long)si.freeswap * unit);
}

int GetSystemMemoryDivision(uint32_t *storePages, uint32_t *ramPages, uint32_t *pageSize)
{
    long page = sysconf(_SC_PAGESIZE);
    struct sysinfo si;
    struct statvfs st;
    if (page <= 0 || sysinfo(&si) != 0 || statvfs("/", &st) != 0)
        return 0;
    if (pageSize != NULL)
        *pageSize = (uint32_t)page;
    if (ramPages != NULL)
        *ramPages = clamp32((unsigned long long)si.totalram * (si.mem_unit ? si.mem_unit : 1)
                            / (unsigned long long)page);
    if (storePages != NULL)
        *storePages = clamp32((unsigned long long)st.f_blocks * st.f_frsize
                              / (unsigned long long)page);
    return 1;
}

/* ---- keyboard ---- */

static KeySym vk_to_keysym(unsigned char vk)
{
    if (vk >= 0x30 && vk <= 0x39)
        return XK_0 + (vk - 0x30);
    if (vk >= 0x41 && vk <= 0x5A)
        return XK_a + (vk - 0x41);
    if (vk >= 0x70 && vk <= 0x7B)
        return XK_F1 + (vk - 0x70);
    switch (vk) {
    case 0x08: return XK_BackSpace;
    case 0x09: return XK_Tab;
    case 0x0D: return XK_Return;
    case 0x1B: return XK_Escape;
    case 0x20: return XK_space;
    case 0x25: return XK_Left;
    case 0x26: return XK_Up;
    case 0x27: return XK_Right;
    case 0x28: return XK_Down;
    default: return NoSymbol;
    }
}

/* Injects the key into the X display; keys X does not carry (e.g. 0x84-0x86) are ignored. */
void keybd_event(unsigned char vk, unsigned char scan, int flags, int extraInfo)
{
    static Display *display;
    static int tried;
    KeySym sym = vk_to_keysym(vk);
    KeyCode code;
    (void)scan; (void)extraInfo;

    if (!tried) {
        tried = 1;
        display = XOpenDisplay(NULL);
    }
    if (display == NULL || sym == NoSymbol)
        return;
    code = XKeysymToKeycode(display, sym);
    if (code == 0)
        return;
    XTestFakeKeyEvent(display, code, (flags & KEYEVENTF_KEYUP) ? False : True, 0);
    XFlush(display);
}

/* ---- clock ---- */

static const char *clock_file(void)
{
    const char *file = getenv("DEVICE_CLOCK_FILE");
    return file != NULL && file[0] != '\0' ? file : "/Windows/clock-offset";
}

static long long clock_offset(void)
{
    long long offset = 0;
    FILE *f = fopen(clock_file(), "r");
    if (f == NULL)
        return 0;
    if (fscanf(f, "%lld", &offset) != 1)
        offset = 0;
    fclose(f);
    return offset;
}

/* The device's time zone is UTC, so local and system time are the same. */
static void device_time(SYSTEMTIME *st)
{
    struct timespec now;
    struct tm tm;
    time_t t;
    if (st == NULL)
        return;
    clock_gettime(CLOCK_REALTIME, &now);
    t = now.tv_sec + (time_t)clock_offset();
    gmtime_r(&t, &tm);
    st->wYear = (uint16_t)(tm.tm_year + 1900);
    st->wMonth = (uint16_t)(tm.tm_mon + 1);
    st->wDayOfWeek = (uint16_t)tm.tm_wday;
    st->wDay = (uint16_t)tm.tm_mday;
    st->wHour = (uint16_t)tm.tm_hour;
    st->wMinute = (uint16_t)tm.tm_min;
    st->wSecond = (uint16_t)tm.tm_sec;
    st->wMilliseconds = (uint16_t)(now.tv_nsec / 1000000);
}

/* Keeps the new device time as an offset from this machine's clock; 0 for an invalid time. */
static int set_device_time(const SYSTEMTIME *st)
{
    struct tm tm = {0}, given, check;
    time_t t;
    FILE *f;
    int ok;
    if (st == NULL || st->wYear < 1601 || st->wMilliseconds > 999)
        return 0;
    tm.tm_year = st->wYear - 1900;
    tm.tm_mon = st->wMonth - 1;
    tm.tm_mday = st->wDay;
    tm.tm_hour = st->wHour;
    tm.tm_min = st->wMinute;
    tm.tm_sec = st->wSecond;
    given = tm;
    t = timegm(&tm); /* normalises tm, so an invalid date comes back different */
    if (gmtime_r(&t, &check) == NULL || check.tm_year != given.tm_year
        || check.tm_mon != given.tm_mon || check.tm_mday != given.tm_mday
        || check.tm_hour != given.tm_hour || check.tm_min != given.tm_min
        || check.tm_sec != given.tm_sec)
        return 0;
    f = fopen(clock_file(), "w");
    if (f == NULL)
        return 0;
    ok = fprintf(f, "%lld\n", (long long)t - (long long)time(NULL)) > 0;
    if (fclose(f) != 0)
        ok = 0;
    return ok;
}

void GetLocalTime(SYSTEMTIME *st)
{
    device_time(st);
}

void GetSystemTime(SYSTEMTIME *st)
{
    device_time(st);
}

int SetLocalTime(const SYSTEMTIME *st)
{
    return set_device_time(st);
}

int SetSystemTime(const SYSTEMTIME *st)
{
    return set_device_time(st);
}
