/* Stand-in for a serial line's modem-control lines on a pseudo-terminal. Mono sets DTR and RTS
 * when it opens a port, and a pty refuses those ioctls ("Inappropriate ioctl for device").
 * Loaded with LD_PRELOAD into the program's mono process, this lets TIOCMGET, TIOCMSET, TIOCMBIS
 * and TIOCMBIC succeed where the device refuses them; TIOCMGET then reports DTR, RTS, CTS, DSR
 * and CD set. Every other ioctl goes to the C library unchanged.
 * Build: gcc -shared -fPIC -O2 -o bin/libptymodem.so stubs/PtyModem/ptymodem.c -ldl */
#define _GNU_SOURCE
#include <dlfcn.h>
#include <errno.h>
#include <stdarg.h>
#include <sys/ioctl.h>

int ioctl(int fd, unsigned long request, ...)
{
	static int (*real_ioctl)(int, unsigned long, void *);
	va_list ap;
	void *arg;
	int rc;

	va_start(ap, request);
	arg = va_arg(ap, void *);
	va_end(ap);
	if (!real_ioctl)
		real_ioctl = (int (*)(int, unsigned long, void *))dlsym(RTLD_NEXT, "ioctl");
	rc = real_ioctl(fd, request, arg);
	if (rc < 0 && (errno == ENOTTY || errno == EINVAL) &&
	    (request == TIOCMGET || request == TIOCMSET || request == TIOCMBIS || request == TIOCMBIC))
	{
		if (request == TIOCMGET && arg)
			*(int *)arg = TIOCM_DTR | TIOCM_RTS | TIOCM_CTS | TIOCM_DSR | TIOCM_CD;
		errno = 0;
		return 0;
	}
	return rc;
}
