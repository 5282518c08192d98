/*
 * Stand-in for a real serial port's modem lines (see README, "Stand-ins").
 * Mono's SerialPort sets DTR/RTS through TIOCMGET/TIOCMSET/TIOCMBIS/TIOCMBIC; a pty answers
 * those with ENOTTY and the port fails to open. Loaded with LD_PRELOAD, this library answers
 * the modem-line ioctls on a pty with success (lines reported as DSR|CTS|CD|DTR|RTS up) and hands every
 * other ioctl on.
 */
#define _GNU_SOURCE
#include <dlfcn.h>
#include <errno.h>
#include <stdarg.h>
#include <sys/ioctl.h>
#include <termios.h>

int ioctl(int fd, unsigned long request, ...)
{
    static int (*real_ioctl)(int, unsigned long, ...) = 0;
    va_list args;
    void *argument;
    int result;

    va_start(args, request);
    argument = va_arg(args, void *);
    va_end(args);

    if (!real_ioctl)
        real_ioctl = (int (*)(int, unsigned long, ...))dlsym(RTLD_NEXT, "ioctl");

    result = real_ioctl(fd, request, argument);
    if (result == -1 && (errno == ENOTTY || errno == EINVAL) &&
        (request == TIOCMGET || request == TIOCMSET || request == TIOCMBIS || request == TIOCMBIC))
    {
        if (request == TIOCMGET && argument)
            *(int *)argument = TIOCM_DSR | TIOCM_CTS | TIOCM_CD | TIOCM_DTR | TIOCM_RTS;
        errno = 0;
        return 0;
    }
    return result;
}
