/*
 * Stand-in for Windows CE's coredll.dll on Linux (see README, "Stand-ins").
 * Only the functions the programs import are here; each does the work of the CE call:
 * named mutexes seen across processes (a lock file each), window longs kept per window, events
 * (an eventfd each; a named one is shared within the process), waits on events and change
 * notifications, folder change notifications (inotify on the folder, its entries only), and the
 * power state of the handheld's devices (its wireless adapter).
 * The last error is handed back through errno, which Mono reads for SetLastError = true.
 */
#include <errno.h>
#include <fcntl.h>
#include <stdint.h>
#include <stdio.h>
#include <stdlib.h>
#include <string.h>
#include <poll.h>
#include <sys/eventfd.h>
#include <sys/file.h>
#include <sys/inotify.h>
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

/* What a handle's descriptor is: a mutex's lock file, an event (manual or auto reset), or a
   change notification with the records read from inotify and not yet fetched. */
#define MAX_HANDLES 1024
enum kind { KIND_OTHER, KIND_MANUAL_EVENT, KIND_AUTO_EVENT, KIND_NOTIFICATION };
static struct { enum kind kind; char *name; unsigned char *pending; size_t length; } handles[MAX_HANDLES];

static int handle_fd(intptr_t handle)
{
    int fd = (int)(handle - HANDLE_TAG);
    return handle < HANDLE_TAG || fd >= MAX_HANDLES ? -1 : fd;
}

int CloseHandle(intptr_t handle)
{
    int fd = handle_fd(handle);
    if (fd < 0)
        return 0;
    free(handles[fd].name);
    free(handles[fd].pending);
    memset(&handles[fd], 0, sizeof(handles[fd]));
    errno = 0;
    return close(fd) == 0;
}

/* CreateEvent: an eventfd, readable while the event is set. A name already in use in this process
   gives another handle of that event and ERROR_ALREADY_EXISTS. */
intptr_t CreateEvent(void *attributes, int manualReset, int initialState, const char *name)
{
    int fd, i;
    if (name != NULL && name[0]) {
        for (i = 0; i < MAX_HANDLES; i++) {
            if (handles[i].name != NULL && strcmp(handles[i].name, name) == 0) {
                fd = dup(i);
                if (fd < 0 || fd >= MAX_HANDLES)
                    return 0;
                handles[fd].kind = handles[i].kind;
                errno = ERROR_ALREADY_EXISTS;
                return (intptr_t)fd + HANDLE_TAG;
            }
        }
    }
    fd = eventfd(initialState ? 1 : 0, EFD_NONBLOCK | EFD_CLOEXEC);
    if (fd < 0 || fd >= MAX_HANDLES)
        return 0;
    handles[fd].kind = manualReset ? KIND_MANUAL_EVENT : KIND_AUTO_EVENT;
    handles[fd].name = name != NULL && name[0] ? strdup(name) : NULL;
    errno = 0;
    return (intptr_t)fd + HANDLE_TAG;
}

static int readable(int fd)
{
    struct pollfd item = { fd, POLLIN, 0 };
    return poll(&item, 1, 0) > 0 && (item.revents & POLLIN);
}

/* EventModify: 1 pulse, 2 reset, 3 set. */
int EventModify(intptr_t handle, int action)
{
    int fd = handle_fd(handle);
    uint64_t value = 1;
    if (fd < 0) {
        errno = 6; /* ERROR_INVALID_HANDLE */
        return 0;
    }
    if ((action == 1 || action == 3) && !readable(fd))
        if (write(fd, &value, sizeof(value)) != sizeof(value))
            return 0;
    if (action == 1 || action == 2)
        if (read(fd, &value, sizeof(value)) < 0 && errno != EAGAIN)
            return 0;
    errno = 0;
    return 1;
}

/* FindFirstChangeNotification: the folder's entries made, removed or renamed (the empty path is
   the root, as on CE). Its records are kept for CeGetFileNotificationInfo. */
intptr_t FindFirstChangeNotification(const char *path, int watchSubtree, unsigned int filter)
{
    int fd = inotify_init1(IN_NONBLOCK | IN_CLOEXEC);
    if (fd < 0 || fd >= MAX_HANDLES)
        return -1;
    if (inotify_add_watch(fd, path != NULL && path[0] ? path : "/", IN_CREATE | IN_DELETE | IN_MOVED_FROM | IN_MOVED_TO) < 0) {
        close(fd);
        return -1;
    }
    handles[fd].kind = KIND_NOTIFICATION;
    errno = 0;
    return (intptr_t)fd + HANDLE_TAG;
}

int FindNextChangeNotification(intptr_t handle)
{
    errno = 0;
    return handle_fd(handle) >= 0;
}

int FindCloseChangeNotification(intptr_t handle)
{
    return CloseHandle(handle);
}

/* Moves the inotify events into CE_FILE_NOTIFICATION_INFORMATION records: next entry offset
   (from this record, 0 for the last), action (1 added, 2 removed, 4/5 renamed old/new name), name
   length in bytes, the name as UTF-16 ("\" and the entry's name; ASCII), padded to 4 bytes. */
static void read_notifications(int fd)
{
    char buffer[4096];
    ssize_t length;
    while ((length = read(fd, buffer, sizeof(buffer))) > 0) {
        char *at = buffer;
        while (at < buffer + length) {
            struct inotify_event *event = (struct inotify_event *)at;
            size_t name = event->len ? strlen(event->name) + 1 : 1, size = (12 + name * 2 + 3) & ~(size_t)3, i;
            uint32_t header[3], previous;
            unsigned char *record;
            header[0] = 0;
            header[1] = (event->mask & IN_CREATE) ? 1 : (event->mask & IN_DELETE) ? 2 : (event->mask & IN_MOVED_FROM) ? 4 : 5;
            header[2] = name * 2;
            handles[fd].pending = realloc(handles[fd].pending, handles[fd].length + size);
            record = handles[fd].pending + handles[fd].length;
            memset(record, 0, size);
            memcpy(record, header, sizeof(header));
            record[12] = '\\';
            for (i = 1; i < name; i++)
                record[12 + i * 2] = (unsigned char)event->name[i - 1];
            if (handles[fd].length > 0) {
                /* The record before points at this one. */
                size_t last = 0, offset;
                while (memcpy(&offset, handles[fd].pending + last, 4), (previous = (uint32_t)offset) != 0)
                    last += previous;
                previous = (uint32_t)(handles[fd].length - last);
                memcpy(handles[fd].pending + last, &previous, 4);
            }
            handles[fd].length += size;
            at += sizeof(struct inotify_event) + event->len;
        }
    }
}

int CeGetFileNotificationInfo(intptr_t handle, unsigned int flags, unsigned char *buffer, int length, uint32_t *returned, uint32_t *available)
{
    int fd = handle_fd(handle);
    if (fd < 0 || handles[fd].kind != KIND_NOTIFICATION) {
        errno = 6;
        return 0;
    }
    read_notifications(fd);
    if (returned != NULL)
        *returned = 0;
    if (available != NULL)
        *available = (uint32_t)handles[fd].length;
    if (length <= 0 || buffer == NULL || handles[fd].length == 0 || (size_t)length < handles[fd].length) {
        errno = 0;
        return length <= 0;
    }
    memcpy(buffer, handles[fd].pending, handles[fd].length);
    if (returned != NULL)
        *returned = (uint32_t)handles[fd].length;
    free(handles[fd].pending);
    handles[fd].pending = NULL;
    handles[fd].length = 0;
    errno = 0;
    return 1;
}

/* Waits for one of the handles (an event set, a notification with records): WAIT_OBJECT_0 + its
   index, 0x102 (WAIT_TIMEOUT) after the time (-1: none). An auto-reset event is reset by the
   wait that it ends. */
int WaitForMultipleObjects(int count, intptr_t *list, int waitAll, int milliseconds)
{
    struct pollfd items[64];
    int i, fd;
    uint64_t value;
    if (count <= 0 || count > 64) {
        errno = 87;
        return -1;
    }
    for (;;) {
        for (i = 0; i < count; i++) {
            fd = handle_fd(list[i]);
            if (fd >= 0 && handles[fd].kind == KIND_NOTIFICATION && handles[fd].length > 0)
                return i;
            items[i].fd = fd;
            items[i].events = POLLIN;
            items[i].revents = 0;
        }
        if (poll(items, count, milliseconds) == 0)
            return 0x102;
        for (i = 0; i < count; i++) {
            if (items[i].revents & POLLIN) {
                fd = items[i].fd;
                if (handles[fd].kind == KIND_AUTO_EVENT && read(fd, &value, sizeof(value)) < 0)
                    break; /* another waiter took it */
                errno = 0;
                return i;
            }
        }
    }
}

int WaitForSingleObject(intptr_t handle, int milliseconds)
{
    return WaitForMultipleObjects(1, &handle, 0, milliseconds);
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

/* SystemIdleTimerReset: keeps the handheld from suspending; a machine that does not suspend has
   nothing to do. */
void SystemIdleTimerReset(void)
{
}

/* Device power (the handheld's wireless adapter, which AutoWifiTransferStrategy powers for a
   transfer): each device name keeps the state last set, D4 (off) until then; D0 is full on. The
   machine's own network adapters are not touched. */
static struct { char name[64]; int state; } powers[8];

static int power_slot(const uint16_t *device)
{
    char name[64];
    int i;
    for (i = 0; i < 63 && device[i]; i++)
        name[i] = (char)device[i];
    name[i] = 0;
    for (i = 0; i < 8 && powers[i].name[0]; i++)
        if (strcmp(powers[i].name, name) == 0)
            return i;
    if (i == 8)
        return -1;
    snprintf(powers[i].name, sizeof(powers[i].name), "%s", name);
    powers[i].state = 4;
    return i;
}

int SetDevicePower(const uint16_t *device, unsigned int flags, int state)
{
    int slot = power_slot(device);
    if (slot < 0 || state < 0 || state > 4)
        return 87; /* ERROR_INVALID_PARAMETER */
    powers[slot].state = state;
    return 0;
}

int GetDevicePower(const uint16_t *device, unsigned int flags, int *state)
{
    int slot = power_slot(device);
    if (slot < 0)
        return 87;
    *state = powers[slot].state;
    return 0;
}
