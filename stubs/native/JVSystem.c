/*
 * Stand-in for JVSystem.dll, the device vendor's system library. Brightness and contrast are
 * kept in memory and reported on stdout; the FTP administrator password is kept in the file
 * named by $DEVICE_PASSWORD_FILE (default /Windows/ftp-password, a missing file means "admin");
 * "registering" a server DLL only checks that the file exists. There is no window hooking,
 * device driver or process control here. The device's "\" is "/" here. Strings are UTF-8
 * unless the C# declares CharSet.Unicode (then UTF-16, 2-byte units).
 */
#include <stdint.h>
#include <stdio.h>
#include <stdlib.h>
#include <string.h>

static int brightness = 60;
static int contrast = 40;

/* ---- display ---- */

int SetBrightness(int value)
{
    brightness = value;
    printf("JVSystem: brightness %d\n", value);
    fflush(stdout);
    return 1;
}

int SetContrast(int value)
{
    contrast = value;
    printf("JVSystem: contrast %d\n", value);
    fflush(stdout);
    return 1;
}

int GetBrightness(void)
{
    return brightness;
}

int GetContrast(void)
{
    return contrast;
}

/* ---- FTP password ---- */

static const char *password_file(void)
{
    const char *file = getenv("DEVICE_PASSWORD_FILE");
    return file != NULL && file[0] != '\0' ? file : "/Windows/ftp-password";
}

/* FormPassword.cs: no CharSet (UTF-8). The file holds the password alone. */
int SetJVPassword(const char *newPwd, const char *oldPwd)
{
    char stored[256] = "admin";
    FILE *f = fopen(password_file(), "r");
    int ok;

    if (newPwd == NULL || oldPwd == NULL)
        return 0;
    if (f != NULL) {
        size_t n = fread(stored, 1, sizeof stored - 1, f);
        stored[n] = '\0';
        fclose(f);
        stored[strcspn(stored, "\r\n")] = '\0';
    }
    if (strcmp(oldPwd, stored) != 0)
        return 0;
    f = fopen(password_file(), "w");
    if (f == NULL)
        return 0;
    ok = fputs(newPwd, f) >= 0;
    if (fclose(f) != 0)
        ok = 0;
    return ok;
}

/* ---- COM server registration (TabPageSolnoliaRegister.cs) ---- */

static int device_file_exists(const char *file)
{
    char path[4096];
    size_t i;
    FILE *f;
    if (file == NULL || file[0] == '\0')
        return 0;
    for (i = 0; file[i] != '\0' && i + 1 < sizeof path; i++)
        path[i] = file[i] == '\\' ? '/' : file[i];
    path[i] = '\0';
    f = fopen(path, "rb");
    if (f == NULL)
        return 0;
    fclose(f);
    return 1;
}

int MyDllRegisterServer(const char *file)
{
    return device_file_exists(file);
}

int MyDllUnregisterServer(const char *file)
{
    return device_file_exists(file);
}

/* ---- network ---- */

int RebindAdapter(void)
{
    printf("JVSystem: network adapter rebound\n");
    fflush(stdout);
    return 1;
}

/* ---- window subclassing (Subclasser.cs): nothing to hook here ---- */

void Subclass(void *subclassWindow, void *messageWindow)
{
    (void)subclassWindow; (void)messageWindow;
}

void Unsubclass(void *subclassWindow)
{
    (void)subclassWindow;
}

/* ---- drivers and processes ---- */

/* HardwareInfo.cs: CharSet.Unicode; no device drivers here, so no device is found. */
void *FindDevice(const uint16_t *deviceName)
{
    (void)deviceName;
    return NULL;
}

/* Utils.cs: nothing in the program calls these wrappers; no device processes here. */
int JVStopProcess(const char *process)
{
    (void)process;
    return 0;
}

int JVStartProcess(const char *process, const char *processPath)
{
    (void)process; (void)processPath;
    return 0;
}
