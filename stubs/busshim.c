/* Bus stand-in, part 1 of 2: an LD_PRELOAD shim for the client process, not part of ElreTra.
 * A pseudo-terminal has no modem lines and no parity. Mono's SerialPort needs both, so:
 * - TIOCMGET on a terminal that refuses it reports CTS and DSR from the state file that the bus
 *   stand-in (busstandin.py) writes, "CTS DSR" as two digits; its path is $ELRETRA_BUS_STATE
 *   (default /tmp/elretra-bus.state). No state file (no bus) fails with EIO, as a lost device does.
 * - TIOCMSET, TIOCMBIS and TIOCMBIC on such a terminal succeed and change nothing.
 * - tcsetattr failing with EINVAL is tried again without parity.
 * Built by busstandin.sh: gcc -shared -fPIC -o libbusshim.so busshim.c -ldl */
#define _GNU_SOURCE
#include <dlfcn.h>
#include <errno.h>
#include <stdarg.h>
#include <stdio.h>
#include <stdlib.h>
#include <sys/ioctl.h>
#include <termios.h>

static int modem_lines(int *bits)
{
    const char *path = getenv("ELRETRA_BUS_STATE");
    FILE *f = fopen(path ? path : "/tmp/elretra-bus.state", "r");
    int cts = 0, dsr = 0, n;
    if (!f) {
        errno = EIO;
        return -1;
    }
    n = fscanf(f, "%d %d", &cts, &dsr);
    fclose(f);
    if (n != 2) {
        errno = EIO;
        return -1;
    }
    *bits = TIOCM_DTR | TIOCM_RTS | (cts ? TIOCM_CTS : 0) | (dsr ? TIOCM_DSR : 0);
    return 0;
}

int ioctl(int fd, unsigned long request, ...)
{
    static int (*real_ioctl)(int, unsigned long, void *);
    va_list ap;
    void *arg;
    int result;

    va_start(ap, request);
    arg = va_arg(ap, void *);
    va_end(ap);
    if (!real_ioctl)
        real_ioctl = (int (*)(int, unsigned long, void *))dlsym(RTLD_NEXT, "ioctl");
    result = real_ioctl(fd, request, arg);
    if (result == -1 && (errno == ENOTTY || errno == EINVAL)) {
        if (request == TIOCMGET)
            return modem_lines((int *)arg);
        if (request == TIOCMSET || request == TIOCMBIS || request == TIOCMBIC)
            return 0;
    }
    return result;
}

int tcsetattr(int fd, int actions, const struct termios *settings)
{
    static int (*real_tcsetattr)(int, int, const struct termios *);
    struct termios without_parity;
    int result;

    if (!real_tcsetattr)
        real_tcsetattr = (int (*)(int, int, const struct termios *))dlsym(RTLD_NEXT, "tcsetattr");
    result = real_tcsetattr(fd, actions, settings);
    if (result == -1 && errno == EINVAL) {
        without_parity = *settings;
        without_parity.c_cflag &= ~(PARENB | PARODD);
        result = real_tcsetattr(fd, actions, &without_parity);
    }
    return result;
}
