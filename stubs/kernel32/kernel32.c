// Stand-in for the operating system's kernel32.dll, for the one call the site makes (001 MessageHandle.GetLastError): the
// calling thread's last error, which on this system is errno.
#include <errno.h>

int GetLastError(void)
{
    return errno;
}
