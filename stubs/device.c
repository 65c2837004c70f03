/* Stands in for the device's native side: coredll.dll's SetSystemPowerState, which only reports
   the request (nothing resets here), and the serial line's modem ioctls, which a pseudo-terminal
   refuses: no line is set, and setting them succeeds. */
#define _GNU_SOURCE
#include <dlfcn.h>
#include <stdarg.h>
#include <stdio.h>
#include <sys/ioctl.h>

int SetSystemPowerState(const char *state, int flags, int options)
{
    printf("SetSystemPowerState 0x%08X 0x%08X\n", flags, options);
    fflush(stdout);
    return 0;
}

int ioctl(int fd, unsigned long request, ...)
{
    static int (*real_ioctl)(int, unsigned long, void *);
    va_list args;
    void *arg;

    va_start(args, request);
    arg = va_arg(args, void *);
    va_end(args);
    if (request == TIOCMGET) {
        *(int *)arg = 0;
        return 0;
    }
    if (request == TIOCMSET)
        return 0;
    if (real_ioctl == NULL)
        real_ioctl = (int (*)(int, unsigned long, void *))dlsym(RTLD_NEXT, "ioctl");
    return real_ioctl(fd, request, arg);
}
