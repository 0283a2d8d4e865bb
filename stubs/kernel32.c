/* Stand-in for Windows' kernel32.dll, built into libkernel32.so: only GetWindowsDirectory,
   which answers the WINDIR environment variable (the stand-in Windows folder). */
#include <stdio.h>
#include <stdlib.h>

unsigned int GetWindowsDirectory(char *buffer, unsigned int count)
{
    const char *windir = getenv("WINDIR");
    return snprintf(buffer, count, "%s", windir ? windir : "");
}
