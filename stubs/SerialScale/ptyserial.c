/*
 * Stand-in for the modem lines of a serial cable (stubs/SerialScale): an LD_PRELOAD library.
 * A pseudo-terminal has no modem lines, so the ioctl calls that read or set DTR, RTS, CTS and
 * DSR fail on it, and Mono's SerialPort gives up while opening the port. Here those four calls
 * succeed on a pseudo-terminal (reading reports no line raised); every other call is passed on.
 * Build: gcc -shared -fPIC -o bin/ptyserial.so ptyserial.c -ldl
 */
#define _GNU_SOURCE
#include <dlfcn.h>
#include <errno.h>
#include <stdarg.h>
#include <sys/ioctl.h>

int ioctl(int fd, unsigned long request, ...)
{
    static int (*real_ioctl)(int, unsigned long, ...) = 0;
    va_list args;
    void *arg;
    int result;

    va_start(args, request);
    arg = va_arg(args, void *);
    va_end(args);
    if (!real_ioctl)
    {
        real_ioctl = (int (*)(int, unsigned long, ...))dlsym(RTLD_NEXT, "ioctl");
    }
    result = real_ioctl(fd, request, arg);
    if (result < 0 && (errno == EINVAL || errno == ENOTTY) &&
        (request == TIOCMGET || request == TIOCMSET || request == TIOCMBIS || request == TIOCMBIC))
    {
        if (request == TIOCMGET && arg)
        {
            *(int *)arg = 0;
        }
        return 0;
    }
    return result;
}
