/* Part of the controller-device stand-in (stubs/ControllerDevice): no controller is attached here,
 * so the stand-in plays one on a pseudo-terminal. System.IO.Ports turns DTR and RTS on when it opens
 * a port, and a pseudo-terminal answers those modem-line ioctls with ENOTTY. Loaded with LD_PRELOAD
 * into the process that opens the port, this answers TIOCMBIS/TIOCMBIC/TIOCMGET/TIOCMSET with
 * success on a pty and passes every other call through. Build: gcc -shared -fPIC -o ptyshim.so ptyshim.c -ldl */
#define _GNU_SOURCE
#include <dlfcn.h>
#include <errno.h>
#include <stdarg.h>
#include <sys/ioctl.h>

int ioctl(int fd, unsigned long request, ...)
{
    static int (*real_ioctl)(int, unsigned long, ...);
    va_list ap;
    va_start(ap, request);
    void *arg = va_arg(ap, void *);
    va_end(ap);
    if (!real_ioctl)
        real_ioctl = (int (*)(int, unsigned long, ...))dlsym(RTLD_NEXT, "ioctl");
    int rc = real_ioctl(fd, request, arg);
    if (rc == -1 && errno == ENOTTY &&
        (request == TIOCMBIS || request == TIOCMBIC || request == TIOCMGET || request == TIOCMSET))
    {
        if (request == TIOCMGET && arg)
            *(int *)arg = TIOCM_DTR | TIOCM_RTS | TIOCM_CTS | TIOCM_DSR | TIOCM_CD;
        errno = 0;
        return 0;
    }
    return rc;
}
