/* Stand-in for the panel's serial line: an LD_PRELOAD library for a pseudo-terminal
 * linked as COM3. A pty has no modem lines, so Linux answers TIOCMGET and TIOCMSET
 * with ENOTTY and Mono's SerialPort.Open() fails; here those two calls then succeed,
 * with no line raised. Every other call goes to the real ioctl. */
#define _GNU_SOURCE
#include <dlfcn.h>
#include <errno.h>
#include <stdarg.h>
#include <sys/ioctl.h>

int ioctl(int fd, unsigned long request, ...)
{
    static int (*real_ioctl)(int, unsigned long, void *);
    void *arg;
    va_list args;
    int rc;

    va_start(args, request);
    arg = va_arg(args, void *);
    va_end(args);

    if (!real_ioctl)
        real_ioctl = (int (*)(int, unsigned long, void *))dlsym(RTLD_NEXT, "ioctl");
    rc = real_ioctl(fd, request, arg);
    if (rc == -1 && errno == ENOTTY && (request == TIOCMGET || request == TIOCMSET))
    {
        if (request == TIOCMGET)
            *(int *)arg = 0;
        return 0;
    }
    return rc;
}
