/* Stand-in for Windows' advapi32.dll, built into libadvapi32.so: the service-manager calls that
   UnInstallService makes, on the stand-in service database, the folder services inside WINDIR
   (one file a service, named by its service name). */
#include <stdio.h>
#include <stdlib.h>
#include <string.h>
#include <unistd.h>

static char *join(const char *folder, const char *name)
{
    char *path = malloc(strlen(folder) + strlen(name) + 2);
    sprintf(path, "%s/%s", folder, name);
    return path;
}

void *OpenSCManager(const char *machineName, const char *database, int access)
{
    const char *windir = getenv("WINDIR");
    return windir ? join(windir, "services") : NULL;
}

void *OpenService(void *manager, const char *serviceName, int desiredAccess)
{
    char *path = join(manager, serviceName);
    if (access(path, F_OK) != 0)
    {
        free(path);
        return NULL;
    }
    return path;
}

int DeleteService(void *service)
{
    return unlink(service) == 0;
}

void CloseServiceHandle(void *handle)
{
    free(handle);
}
