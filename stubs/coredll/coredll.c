/*
 * Stand-in for Windows CE's coredll.dll on Linux (see README, "Stand-ins").
 * Only the functions the programs import are here; each does the work of the CE call:
 * named mutexes seen across processes (a lock file each), window longs kept per window.
 * The last error is handed back through errno, which Mono reads for SetLastError = true.
 */
#include <errno.h>
#include <fcntl.h>
#include <stdint.h>
#include <stdio.h>
#include <stdlib.h>
#include <string.h>
#include <sys/file.h>
#include <time.h>
#include <unistd.h>

#define ERROR_ALREADY_EXISTS 183
#define HANDLE_TAG 0x10000

static void mutex_path(const char *name, char *path, size_t size)
{
    const char *dir = getenv("COREDLL_MUTEX_DIR");
    char clean[200];
    size_t i;
    for (i = 0; name[i] && i < sizeof(clean) - 1; i++)
        clean[i] = (name[i] == '/' || name[i] == '\\') ? '_' : name[i];
    clean[i] = 0;
    snprintf(path, size, "%s/coredll-mutex-%s", dir ? dir : "/tmp", clean);
}

/* A named mutex is held by every open handle (a shared lock on its file); when some other handle
   already holds it, the last error is ERROR_ALREADY_EXISTS, as on CE. */
intptr_t CreateMutex(void *attributes, int initialOwner, const char *name)
{
    char path[512];
    int fd, exists = 0;
    if (name == NULL) {
        errno = 0;
        return (intptr_t)dup(0) + HANDLE_TAG;
    }
    mutex_path(name, path, sizeof(path));
    fd = open(path, O_RDWR | O_CREAT | O_CLOEXEC, 0666);
    if (fd < 0)
        return 0;
    if (flock(fd, LOCK_EX | LOCK_NB) != 0)
        exists = 1;
    flock(fd, LOCK_SH);
    errno = exists ? ERROR_ALREADY_EXISTS : 0;
    return (intptr_t)fd + HANDLE_TAG;
}

int CloseHandle(intptr_t handle)
{
    if (handle < HANDLE_TAG)
        return 0;
    errno = 0;
    return close((int)(handle - HANDLE_TAG)) == 0;
}

/* Window longs: CE keeps them per window; here a small table keyed by the window handle. */
#define MAX_WINDOWS 256
static struct { intptr_t hwnd; int index; int value; } longs[MAX_WINDOWS];

int GetWindowLong(intptr_t hwnd, int index)
{
    int i;
    for (i = 0; i < MAX_WINDOWS; i++)
        if (longs[i].hwnd == hwnd && longs[i].index == index)
            return longs[i].value;
    return 0;
}

int SetWindowLong(intptr_t hwnd, int index, int value)
{
    int i, free_slot = -1, old;
    for (i = 0; i < MAX_WINDOWS; i++) {
        if (longs[i].hwnd == hwnd && longs[i].index == index) {
            old = longs[i].value;
            longs[i].value = value;
            return old;
        }
        if (longs[i].hwnd == 0 && free_slot < 0)
            free_slot = i;
    }
    if (free_slot >= 0) {
        longs[free_slot].hwnd = hwnd;
        longs[free_slot].index = index;
        longs[free_slot].value = value;
    }
    return 0;
}

/* SystemParametersInfo(SPI_GETOEMINFO): the device model, a setting of this stand-in: the
   environment variable COREDLL_OEMINFO (default "Trimble Ranger 3"). The text is UTF-16, as on CE;
   uiParam is the buffer size in characters. */
#define SPI_GETOEMINFO 258
int SystemParametersInfo(unsigned int action, unsigned int param, uint16_t *buffer, unsigned int winIni)
{
    const char *model = getenv("COREDLL_OEMINFO");
    size_t i;
    if (action != SPI_GETOEMINFO || buffer == NULL) {
        errno = 87; /* ERROR_INVALID_PARAMETER */
        return 0;
    }
    if (model == NULL)
        model = "Trimble Ranger 3";
    for (i = 0; model[i] && i + 1 < param; i++)
        buffer[i] = (unsigned char)model[i];
    buffer[i] = 0;
    errno = 0;
    return 1;
}

/* KernelIoControl(IOCTL_HAL_GET_DEVICEID): the handheld's DEVICE_ID (dwSize, preset id offset and
   size, platform id offset and size, then the ids). The id is the text of COREDLL_DEVICEID when it
   is set, else this machine's /etc/machine-id: stable on a machine. The preset id is its first
   half, the platform id the rest. */
#define IOCTL_HAL_GET_DEVICEID 0x01010054
int KernelIoControl(unsigned int code, void *in, unsigned int inSize, unsigned char *out, unsigned int outSize, unsigned int *returned)
{
    char id[128] = "";
    const char *text = getenv("COREDLL_DEVICEID");
    unsigned int length, needed, preset;
    uint32_t header[5];
    if (code != IOCTL_HAL_GET_DEVICEID) {
        errno = 50; /* ERROR_NOT_SUPPORTED */
        return 0;
    }
    if (text != NULL && text[0])
        snprintf(id, sizeof(id), "%s", text);
    else {
        FILE *file = fopen("/etc/machine-id", "r");
        if (file != NULL) {
            if (fgets(id, sizeof(id), file) == NULL)
                id[0] = 0;
            fclose(file);
        }
        id[strcspn(id, "\r\n")] = 0;
    }
    length = strlen(id);
    needed = sizeof(header) + length;
    if (out == NULL || outSize < needed) {
        if (out != NULL && outSize >= 4)
            memcpy(out, &needed, 4);
        errno = 122; /* ERROR_INSUFFICIENT_BUFFER */
        return 0;
    }
    preset = length / 2;
    header[0] = needed;
    header[1] = sizeof(header);
    header[2] = preset;
    header[3] = sizeof(header) + preset;
    header[4] = length - preset;
    memcpy(out, header, sizeof(header));
    memcpy(out + sizeof(header), id, length);
    if (returned != NULL)
        *returned = needed;
    errno = 0;
    return 1;
}

/* SystemIdleTimerReset: keeps the handheld from suspending; here the time of the last reset is
   kept (a machine that does not suspend has nothing else to do). */
static time_t last_idle_reset;
void SystemIdleTimerReset(void)
{
    last_idle_reset = time(NULL);
}
