/* Stand-in for kernel32's GetCurrentPackageFullName, which these machines lack. A process has a package
   identity only where the environment variable PACKAGE_FULL_NAME names one. */
#include <stdint.h>
#include <stdlib.h>
#include <string.h>

#define ERROR_INSUFFICIENT_BUFFER 122
#define APPMODEL_ERROR_NO_PACKAGE 15700

int32_t GetCurrentPackageFullName(uint32_t *packageFullNameLength, uint16_t *packageFullName)
{
    const char *name = getenv("PACKAGE_FULL_NAME");
    if (name == NULL || *name == '\0')
        return APPMODEL_ERROR_NO_PACKAGE;

    /* The length counts UTF-16 characters, the terminating null included. */
    uint32_t needed = (uint32_t)strlen(name) + 1;
    if (packageFullName == NULL || *packageFullNameLength < needed) {
        *packageFullNameLength = needed;
        return ERROR_INSUFFICIENT_BUFFER;
    }
    for (uint32_t i = 0; i < needed; i++)
        packageFullName[i] = (unsigned char)name[i];
    *packageFullNameLength = needed;
    return 0;
}
